/*
 * Provides a floor tile that stays inert until ActivateTile is called. Once the tile is active, an
 * empty hand investigates it by running InvestigateEvent, and holding ItemToUse opens it: the tile
 * deactivates, disables this component, plays AnimationToRun, runs OpenEvent and plays OpenSound.
 * Any other held item is refused. The active flag is saved and restored, so an activated but
 * unopened tile stays usable after loading.
 */
using Characters.Player;
using Director;
using Director.Inventory;
using Sound;
using UnityEngine;

namespace Game.RootCellar
{
    public class LooseFloorTile : MonoBehaviour, SaveGame.ISaveble, IInteractable
    {
        public ItemData ItemToUse;
        public Animation AnimationToRun;
        public string InvestigateEvent;
        public string OpenEvent;
        public SoundEvent OpenSound;
        private bool _isActive;

        private void Start()
        {

        }

        public void ActivateTile()
        {
            _isActive = true;
        }

        public bool CanInteract(ItemData item)
        {
            // With an item in hand the tile counts as an interaction; with an empty hand,
            // CanInvestigate covers it instead.
            return _isActive && (item != null);
        }

        public bool CanInvestigate(ItemData item)
        {
            return _isActive && (item == null);
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (pickedUpItem != null)
            {
                if (pickedUpItem == this.ItemToUse)
                {
                    // Clearing the flag makes both CanInteract and CanInvestigate false, so the
                    // tile opens only once.
                    _isActive = false;
                    this.enabled = false;
                    AnimationToRun.Play();
                    Manuscriptor.RunEvent(OpenEvent);
                    AudioManager.QueueEvent(this.OpenSound, Fabric.EventAction.PlaySound, this.gameObject);
                    return true;
                }

                return false;
            }
            else
            {
                Manuscriptor.RunEvent(InvestigateEvent);
                return true;
            }
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }

        #region SaveGame.ISaveble
        public void Save(SaveGame.SaveData saveData)
        {
            saveData.Put("LooseFloorTile_IsActive", _isActive);
        }

        public void Load(SaveGame.SaveData saveData)
        {
            _isActive = saveData.GetBool("LooseFloorTile_IsActive", _isActive);
        }

        #endregion SaveGame.ISaveble
    }
}
