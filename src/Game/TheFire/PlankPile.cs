/*
 * A roped pile of planks: using the Knife item cuts the rope, after which each empty-handed use
 * hands out the next plank in list order until the list runs out. Before the cut, investigating
 * runs InvestigateEvent. PuzzleIsDone, set from outside, shuts off both interaction and
 * investigation. Only the cut state is saved.
 */
using System.Collections.Generic;
using Characters.Player;
using Director;
using Director.Inventory;
using MireVia;
using Sound;
using UnityEngine;
using static Characters.Player.PlayerCrosshair;

namespace Game.TheFire
{
    public class PlankPile : MonoBehaviour, IInteractable, SaveGame.ISaveble
    {
        public ItemData Knife;
        public GameObject Rope;
        public string InvestigateEvent;
        public SoundEvent CutRopeSound;

        public List<PickupablePlank> Planks;

        private const int defaultLayer = 0;

        private bool _isCut;
        private int _currentPlankIndex;

        public bool PuzzleIsDone { get; set; }

        private void Start()
        {
            // Planks start kinematic on the default layer while they sit in the pile.
            foreach (var plank in Planks)
            {
                plank.gameObject.layer = defaultLayer;
                plank.Rigidbody.isKinematic = true;
            }
        }

        public bool CanInteract(ItemData item)
        {
            // Before the puzzle is done any held item allows interaction, but UseItem acts only on
            // the Knife before the cut; empty hands count only after the cut and while no plank is
            // held.
            return !PuzzleIsDone && (item != null || (_isCut && item == null && !PlayerCamera.Instance.HasPickupablePlank));
        }

        public bool CanInvestigate(ItemData item)
        {
            return !PuzzleIsDone && item == null && !_isCut;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, CrosshairType icon)
        {
            if (_isCut && pickedUpItem == null && !PlayerCamera.Instance.HasPickupablePlank)
            {
                if (CanTakePlank())
                {
                    Planks[_currentPlankIndex].Pickup();
                    _currentPlankIndex++;
                }

                // Returns true even when no planks are left, so the use is taken without effect.
                return true;
            }
            else if (!_isCut && pickedUpItem == Knife)
            {
                _isCut = true;
                Rope.SetActive(false);
                AudioManager.QueueEvent(CutRopeSound, Fabric.EventAction.PlaySound, gameObject, null);
                return true;
            }
            else if (icon == CrosshairType.Investigate)
            {
                Manuscriptor.RunEvent(InvestigateEvent);
                return true;
            }

            return false;
        }

        public InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return InteractSymbol.Hand;
        }

        bool CanTakePlank()
        {
            return _currentPlankIndex < Planks.Count;
        }

        public void Save(SaveGame.SaveData saveData)
        {
            saveData.Put("PlankPile_IsCut", _isCut);
        }

        public void Load(SaveGame.SaveData saveData)
        {
            // A saved cut hides the rope again.
            _isCut = saveData.GetBool("PlankPile_IsCut", _isCut);
            if (_isCut)
            {
                Rope.SetActive(false);
            }
        }
    }
}
