/*
 * A socket where the player can place the cog they are holding. Placing it links the cog and the
 * socket to each other, drops the cog, and slides it to a point just in front of the socket.
 * CheckCollision is called on the cog once it arrives. RemoveCog breaks the link and stops any
 * unfinished slide.
 */
using System.Collections;
using Characters.Player;
using Director.Inventory;
using UnityEngine;

namespace Game.RootCellar
{
    public class CogConnection : MonoBehaviour, IInteractable
    {
        /// <summary>
        /// Slide speed in world units per second.
        /// </summary>
        private const float PlacementSpeed = 0.5f;
        public bool IsConnected { get; private set; }
        public CogWheel CogWheel { get; private set; }
        

        public bool CanInteract(ItemData item)
        {
            // Needs empty hands, a cog held through PlayerCamera.PickedUpCog, and an empty socket.
            return item == null && PlayerCamera.Instance.PickedUpCog != null && !IsConnected;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            AddCog();
            return true;
        }

        private void AddCog()
        {
            // The link is set before Drop is called, so the cog already has its Connection when it
            // is released.
            IsConnected = true;
            CogWheel = PlayerCamera.Instance.PickedUpCog;
            CogWheel.Connection = this;
            CogWheel.Drop();
            StartCoroutine(UpdateCogPosition());
        }

        public void RemoveCog()
        {
            StopAllCoroutines();
            CogWheel.Connection = null;
            IsConnected = false;
            CogWheel = null;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }
        
        private IEnumerator UpdateCogPosition()
        {
            // The target is ConnectionForwardOffset units along the socket's forward axis. With
            // the default 0.1 and a speed of 0.5, the slide from the socket's position takes 0.2
            // s.
            Vector3 targetPosition = transform.position + transform.forward * CogWheel.CogPuzzle.ConnectionForwardOffset;
            while (CogWheel.transform.position != targetPosition)
            {
                CogWheel.transform.position = Vector3.MoveTowards(CogWheel.transform.position, targetPosition, Time.deltaTime * PlacementSpeed);
                yield return null;
            }

            // Snaps exactly to the target before checking for overlaps.
            CogWheel.transform.position = targetPosition;
            CogWheel.CheckCollision();
        }
    }
}
