/*
 * Runs a puzzle where the player carries planks into a trigger. Each entry while carrying a plank
 * drops it and animates it onto the next slot in PlacedPlanks. When the plank for the last slot
 * arrives, FinishPuzzle runs EndEvent, marks every PlankPile done and disables it, and deactivates
 * this area. Only the finished flag is saved; loading a finished state repeats FinishPuzzle
 * without the event and shows PrePlacedPlank.
 */
using System.Collections;
using System.Collections.Generic;
using Characters.Player;
using Director;
using Game.TheFire;
using SaveGame;
using UnityEngine;

namespace MireVia {
    public class PlankPlaceArea : MonoBehaviour, ISaveble {
        public float MoveSpeed = 5f;
        public float RotationSpeed = 200f;
        
        public GameObject PrePlacedPlank;
        public List<GameObject> PlacedPlanks;
        public List<PlankPile> PlankPiles;
        public string EndEvent;

        private int _currentPlacedIndex;
        
        private bool _moved;
        private bool _rotated;

        private bool _isFinished;

        private const int NonPlayerPhysicsLayer = 15;

        private void Start() {
            // Slot objects serve only as target transforms and are hidden unless the puzzle is
            // already finished.
            if (!_isFinished) {
                foreach (var plankArea in PlacedPlanks) {
                    plankArea.SetActive(false);
                }
            }
        }

        private void OnTriggerEnter(Collider other) {
            if (other.tag.Equals("Player")) {
                // Once every slot has a plank, further entries are ignored.
                if (PlayerCamera.Instance.HasPickupablePlank &&
                    _currentPlacedIndex < PlacedPlanks.Count) {
                    var plank = PlayerCamera.Instance.PickupablePlank;
                    plank.Drop();
                    PlacePlank(plank.ParentObject);
                }
            }
        }

        private void PlacePlank(GameObject plankObject) {
            // The index advances as soon as the move starts, so a second plank entering before the
            // first lands gets the next slot.
            StartCoroutine(UpdatePlank(plankObject, PlacedPlanks[_currentPlacedIndex].transform));
            _currentPlacedIndex++;
        }

        private IEnumerator UpdatePlank(GameObject plankObject, Transform targetTransform) {
            var plankRigidbody = plankObject.GetComponentInChildren<Rigidbody>();
            _moved = false;
            _rotated = false;

            plankRigidbody.useGravity = false;
            plankRigidbody.isKinematic = true;
            plankRigidbody.gameObject.layer = NonPlayerPhysicsLayer;
            // Deactivating the PickupablePlank object stops its Update, so it no longer rewrites
            // ParentObject's pose during or after the move.
            plankObject.GetComponentInChildren<PickupablePlank>().gameObject.SetActive(false);

            while (!_moved || !_rotated) {
                MoveAndRotate(plankObject, targetTransform, plankRigidbody);
                _moved = Vector3.Distance(plankObject.transform.position, targetTransform.position) < 0.1f;
                // Unity's quaternion equality allows a tiny tolerance, and RotateTowards stops
                // exactly on the target, so this test is reached.
                _rotated = plankObject.transform.rotation == targetTransform.rotation;

                yield return null;
            }

            // For example, with three slots the third placement sets the index to 3, and the
            // puzzle finishes when that plank's move ends.
            if (_currentPlacedIndex >= PlacedPlanks.Count) {
                FinishPuzzle(true);
            }
        }

        private void MoveAndRotate(GameObject plankObject, Transform targetTransform, Rigidbody plankRigidbody) {
            plankObject.transform.position = Vector3.MoveTowards(plankObject.transform.position,
                targetTransform.position, Time.deltaTime * MoveSpeed);
            plankObject.transform.rotation = Quaternion.RotateTowards(plankObject.transform.rotation,
                targetTransform.rotation, Time.deltaTime * RotationSpeed);

            // The child holding the Rigidbody is kept at local zero so it travels with
            // plankObject.
            plankRigidbody.transform.localPosition = Vector3.zero;
            plankRigidbody.transform.localRotation = Quaternion.identity;
        }

        private void FinishPuzzle(bool runEvent) {
            // Only the last placement runs the end event; a load restores the state silently.
            if (runEvent) {
                Manuscriptor.RunEvent(EndEvent);
            }
            foreach (var plankPile in PlankPiles) {
                plankPile.PuzzleIsDone = true;
                plankPile.enabled = false;
            }
            _isFinished = true;
            // Deactivating the area also stops its coroutines and trigger.
            gameObject.SetActive(false);
        }


        public void Save(SaveData saveData) {
            saveData.Put("PlankPlaceArea_IsFinished", _isFinished);
        }

        public void Load(SaveData saveData) {
            _isFinished = saveData.GetBool("PlankPlaceArea_IsFinished", _isFinished);
            if (_isFinished) {
                FinishPuzzle(false);
                PrePlacedPlank.SetActive(true);
            }
        }
    }
}
