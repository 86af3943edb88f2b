/*
 * Opens a chest once when the player uses it empty-handed. After a short wait it runs OpenEvent
 * and sends every listed ChestParticle after its target, then hides this interaction object.
 */
using System.Collections;
using System.Collections.Generic;
using Characters.Player;
using Director;
using UnityEngine;
using ItemData = Director.Inventory.ItemData;

namespace Game.TheEnd
{
    public class ChestInteraction : MonoBehaviour, IInteractable
    {
        public MireVia.ChestOpener Chest;
        public string OpenEvent;
        public float WaitForOpenTime = 0.5f;
        public List<ChestParticle> Particles;

        private bool _hasInteracted;

        private void Start () {
	
        }

        public bool CanInteract(ItemData item)
        {
            // _hasInteracted makes the chest single use.
            return item == null && !_hasInteracted;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (CanInteract(pickedUpItem))
            {
                _hasInteracted = true;
                StartCoroutine(WaitForOpen());
            }

            // Returns true for any empty-handed use, including uses after the chest has been
            // opened.
            return pickedUpItem == null;
        }
        
        private IEnumerator WaitForOpen()
        {
            // The chest's collider is enabled before Toggle is called on it.
            Chest.GetComponent<Collider>().enabled = true;
            Chest.Toggle();
            // WaitForOpenTime seconds, 0.5 by default, pass before the event and the particles.
            yield return new WaitForSeconds(WaitForOpenTime);
            Manuscriptor.RunEvent(OpenEvent);
            foreach (ChestParticle particle in Particles)
            {
                particle.FollowParticle();
            }
            // This object is hidden last, after the particles have been started.
            gameObject.SetActive(false);
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }
    }
}
