/*
 * Slides a drawer between its scene-placed closed local position and OpenLocalPosition, carrying
 * along its level-of-detail copies and any objects that a DrawerInside reports as inside. Awake
 * records the closed position, and OnEnable applies OpenOnStart and finds the DrawerInside. Each
 * empty-hand use flips the state and starts a coroutine that moves the drawer at OpenSpeed units
 * per second. Each frame, that coroutine shifts the contained objects by the drawer's world
 * movement. Save and Load keep the open flag and snap the drawer into place.
 */
using System.Collections;
using System.Collections.Generic;
using Characters.Player;
using Director.Inventory;
using Game;
using SaveGame;
using Sound;
using UnityEngine;

namespace MireVia
{
    public class Drawer : MonoBehaviour, IInteractable, ISaveble
    {
        public GameObject DrawerObject;
        public Vector3 OpenLocalPosition;
        public bool OpenOnStart;
        public SoundEvent OpenDrawerSound;
        public SoundEvent CloseDrawerSound;
        public List<GameObject> OtherLods;
        /// <summary>
        /// Local units per second.
        /// </summary>
        public float OpenSpeed = 0.2f;

        private Vector3 _closedLocalPosition;

        private bool _isChanging;
        private bool _isOpen;

        private DrawerInside _drawerInside;

        /// <summary>
        /// Once the drawer is this close to its target, the move counts as finished.
        /// </summary>
        private const float proximity = 0.001f;

        private void Awake()
        {
            // Awake runs before OnEnable, so the closed position is read before OpenOnStart can
            // move the drawer.
            _closedLocalPosition = DrawerObject.transform.localPosition;
        }

        private void OnEnable()
        {
            // Every enable resets the state to OpenOnStart. The position is snapped only when that
            // state is open.
            _isOpen = OpenOnStart;
            _isChanging = false;
            if (_isOpen)
            {
                DrawerObject.transform.localPosition = OpenLocalPosition;
                foreach (var lod in OtherLods)
                {
                    lod.transform.localPosition = DrawerObject.transform.localPosition;
                }
            }
            if (transform.parent)
            {
                // Searches the parent and all its children, and takes the first DrawerInside
                // found.
                _drawerInside = transform.parent.GetComponentInChildren<DrawerInside>();
            }
        }

        public bool CanInteract(ItemData item)
        {
            return item == null && !_isChanging;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem,
            PlayerCrosshair.CrosshairType icon)
        {

            if (pickedUpItem == null)
            {
                _isOpen = !_isOpen;
                // The target comes from the state that was just flipped.
                StartCoroutine(UpdatePosition(_isOpen ? OpenLocalPosition : _closedLocalPosition));
                return true;
            }

            return false;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }

        private IEnumerator UpdatePosition(Vector3 target)
        {
            _isChanging = true;
            SoundEvent soundEvent = _isOpen ? OpenDrawerSound : CloseDrawerSound;
            if (soundEvent != null)
            {
                AudioManager.QueueEvent(soundEvent, parent: gameObject);
            }

            // Stops within the proximity distance rather than at the exact target.
            while (Vector3.Distance(target, DrawerObject.transform.localPosition) > proximity)
            {
                // World positions are sampled before and after the local move, so contained
                // objects follow correctly even under a rotated or scaled parent.
                Vector3 oldLocation = DrawerObject.transform.position;
                DrawerObject.transform.localPosition =
                    Vector3.MoveTowards(DrawerObject.transform.localPosition, target, Time.deltaTime * OpenSpeed);
                foreach (var lod in OtherLods)
                {
                    lod.transform.localPosition = DrawerObject.transform.localPosition;
                }

                Vector3 newLocation = DrawerObject.transform.position;
                Vector3 worldMoveDistance = newLocation - oldLocation;
                if (_drawerInside)
                {
                    for (int i = 0; i < _drawerInside.ObjectsInside.Count; i++)
                    {
                        var objectInside = _drawerInside.ObjectsInside[i];
                        // Every tracked object gets the same world offset as the drawer for this
                        // frame.
                        objectInside.transform.position += worldMoveDistance;
                    }
                }

                yield return null;
            }

            _isChanging = false;
        }

        public void Save(SaveData saveData)
        {
            saveData.Put("Drawer_Open", _isOpen);
        }

        public void Load(SaveData saveData)
        {
            if (DrawerObject)
            {
                // A missing key keeps the current state. The position is then snapped without any
                // animation.
                _isOpen = saveData.GetBool("Drawer_Open", _isOpen);
                DrawerObject.transform.localPosition = _isOpen ? OpenLocalPosition : _closedLocalPosition;
                foreach (var lod in OtherLods)
                {
                    lod.transform.localPosition = DrawerObject.transform.localPosition;
                }
            }
        }
    }
}
