/*
 * A crank that tests the gear-chain puzzle. Using it calls IsPuzzleFinished, which also starts the
 * puzzle's cogs turning, and spins decorative wheels with sound. After half a second it runs the
 * puzzle's complete or not-complete event, waits a little longer, and then stops everything.
 * Clearing IsRotating ends each spin loop, and each wheel then turns on to its recorded rest
 * rotation. Whether the door has opened is saved and blocks further use.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Characters.Player;
using Director;
using Director.Inventory;
using Fabric;
using SaveGame;
using Sound;
using UnityEngine;

namespace Game.RootCellar
{
    public class CogPuzzleCrank : MonoBehaviour, IInteractable, ISaveble
    {
        public bool IsRotating { get; private set; }
        public CogPuzzle CogPuzzle;
        
        public GameObject CrankModel;
        public List<GameObject> OtherCogs;
        public List<GameObject> CompleteCogs;

        private bool _doorIsOpen;
        /// <summary>
        /// Rest rotation of every wheel and of the crank, used by ResetRotation to end on the exact
        /// starting pose.
        /// </summary>
        private readonly Dictionary<Transform, Quaternion> _originalRotations = new Dictionary<Transform, Quaternion>();
        private const float RotationSpeed = 200f;

        private void Start()
        {
            IsRotating = false;
            foreach (var wheel in OtherCogs.Concat(CompleteCogs).Append(CrankModel)) _originalRotations[wheel.transform] = wheel.transform.localRotation;
        }

        public bool CanInteract(ItemData item)
        {
            // Blocked while a spin is running and for good once the door is open.
            return item == null && !_doorIsOpen && !IsRotating;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (CanInteract(pickedUpItem))
            {
                StartCoroutine(UseCrank());
            }

            return pickedUpItem == null;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }

        private IEnumerator UseCrank()
        {
            bool triggerDoor = CogPuzzle.IsPuzzleFinished();
            
            StartRotateCogs(triggerDoor);
            AudioManager.QueueEvent(CogPuzzle.RotatingCogsSound, EventAction.PlaySound, CogPuzzle.gameObject);
            AudioManager.QueueEvent(CogPuzzle.RotatingBigCogsSound, EventAction.PlaySound, CogPuzzle.BigCogSoundSource);

            // The event fires half a second after the spin starts.
            yield return new WaitForSeconds(0.5f);

            if (triggerDoor)
            {
                _doorIsOpen = true;
                
                Debug.Log("Open door");
                Manuscriptor.RunEvent(CogPuzzle.OnCompleteEvent);
            }
            else
            {
                Manuscriptor.RunEvent(CogPuzzle.OnNotCompleteEvent);
            }
            
            // A solved puzzle spins for 4 s more, an unsolved one for only 0.5 s.
            yield return new WaitForSeconds(triggerDoor ? 4f : 0.5f);
            CogPuzzle.StopRotatingCogs();
            // Clearing the flag ends every RotateWheel loop, and each loop then hands its wheel
            // over to ResetRotation.
            IsRotating = false;
        }

        private void StartRotateCogs(bool triggerDoor)
        {
            IsRotating = true;
            
            // The crank turns with multiplier 1 and the other wheels alternate from -1, so
            // neighbouring wheels spin in opposite directions.
            StartCoroutine(RotateWheel(CrankModel.transform, 1));
            
            int multiplier = -1;
            foreach (GameObject cog in OtherCogs)
            {
                StartCoroutine(RotateWheel(cog.transform, multiplier));
                // With three OtherCogs the multipliers are -1, 1, -1, and the first CompleteCog
                // continues the pattern with 1.
                multiplier = multiplier < -0.1 ? 1 : -1;
            }
            
            if (triggerDoor)
            {
                foreach (GameObject cog in CompleteCogs)
                {
                    StartCoroutine(RotateWheel(cog.transform, multiplier));
                    multiplier = multiplier < -0.1 ? 1 : -1;
                }
            }
        }
        
        private IEnumerator RotateWheel(Transform transformToRotate, int rotateMultiplier)
        {
            while (IsRotating)
            {
                // The target is always 180 degrees ahead, so RotateTowards never reaches it and
                // the wheel turns at a steady 200 degrees per second.
                transformToRotate.localRotation = Quaternion.RotateTowards(transformToRotate.localRotation,
                    transformToRotate.localRotation * Quaternion.Euler(0, 0, 180f * rotateMultiplier),
                    Time.deltaTime * RotationSpeed);
                yield return null;
            }

            StartCoroutine(ResetRotation(transformToRotate, rotateMultiplier));
        }

        private IEnumerator ResetRotation(Transform transformToRotate, int rotateMultiplier)
        {
            // Every wheel keeps turning until it is within 2 degrees of its own rest rotation, then
            // snaps to it.
            while (Quaternion.Angle(transformToRotate.localRotation, _originalRotations[transformToRotate]) > 2)
            {
                transformToRotate.localRotation = Quaternion.RotateTowards(transformToRotate.localRotation,
                    transformToRotate.localRotation * Quaternion.Euler(0, 0, 180f * rotateMultiplier),
                    Time.deltaTime * RotationSpeed);
                yield return null;
            }

            transformToRotate.localRotation = _originalRotations[transformToRotate];
            // This stop is queued once by each wheel as it settles.
            AudioManager.QueueEvent(CogPuzzle.RotatingBigCogsSound, EventAction.StopSound, CogPuzzle.BigCogSoundSource);
        }

        public void Save(SaveData saveData)
        {
            saveData.Put("CogPuzzleCrank_DoorIsOpen", _doorIsOpen);
        }

        public void Load(SaveData saveData)
        {
            // If the key is absent, the current value is kept.
            _doorIsOpen = saveData.GetBool("CogPuzzleCrank_DoorIsOpen", _doorIsOpen);
        }
    }
}
