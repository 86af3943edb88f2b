/*
 * Handles one hole of the lake charm puzzle: the player hangs a bone charm item in it, takes it
 * back, and later spins it. The hole goes from empty or holding a charm, to rotate mode once the
 * puzzle reports all holes correct, to complete after the right spin order, with each state held
 * in private flags. Placing a charm whose type equals CorrectCharmType reports to the shared
 * LakeCharmStonePuzzle, and taking it back clears that report. Each spin in rotate mode is passed
 * to the puzzle, which in turn calls SwitchToRotateMode, StopRotating and CompletePuzzle on every
 * hole. Coroutines drive the spin animations, sounds and particles, and Save and Load keep the
 * flags and the current charm type.
 */
using Director.Inventory;
using Sound;
using UnityEngine;
using Characters.Player;
using Director;
using SaveGame;
using System.Collections.Generic;
using System.Collections;

namespace Game.Lake
{
    public class LakeCharmStoneHole : MonoBehaviour, IInteractable, ISaveble
    {
        public LakeCharmStonePuzzle LakeStonePuzzle;

        /// <summary>
        /// These item assets are matched by reference in AddCharmToStone. Each one pairs with the
        /// model field and the BoneCharmType of the same letter.
        /// </summary>
        public ItemData BoneCharmA;
        public ItemData BoneCharmB;
        public ItemData BoneCharmC;
        public ItemData BoneCharmD;
        public ItemData BoneCharmE;
        public ItemData BoneCharmF;
        public ItemData BoneCharmG;
        public ItemData BoneCharmH;

        /// <summary>
        /// Scene objects shown one at a time to display the hung charm; DeactivateCharms hides them
        /// all.
        /// </summary>
        public GameObject BoneCharmAModel;
        public GameObject BoneCharmBModel;
        public GameObject BoneCharmCModel;
        public GameObject BoneCharmDModel;
        public GameObject BoneCharmEModel;
        public GameObject BoneCharmFModel;
        public GameObject BoneCharmGModel;
        public GameObject BoneCharmHModel;

        /// <summary>
        /// The type that counts as correct for this hole; the puzzle also compares it against
        /// CharmsInOrder when this hole is spun.
        /// </summary>
        public LakeCharmStonePuzzle.BoneCharmType CorrectCharmType;

        public GameObject LoopParticleSystem;
        public GameObject ExplodeParticleSystem;
        public GameObject ParticleLight;

        private bool _hasCharm = false;
        /// <summary>
        /// Set by SwitchToRotateMode; from then on interaction spins the charm instead of adding or
        /// removing it.
        /// </summary>
        private bool _inRotateMode = false;
        /// <summary>
        /// Blocks new spins while either rotate-mode coroutine runs; cleared when they end or by
        /// StopRotating.
        /// </summary>
        private bool _isRotating = false;
        private bool _isComplete = false;
        /// <summary>
        /// None whenever no charm hangs here; saved as an int.
        /// </summary>
        private LakeCharmStonePuzzle.BoneCharmType _currenType = LakeCharmStonePuzzle.BoneCharmType.None;

        /// <summary>
        /// The spin coroutines rotate this model's transform, so it must be set before rotate mode
        /// starts.
        /// </summary>
        private GameObject _currentCharm = null;
        /// <summary>
        /// Loop condition of RotateCharmMovement; clearing it ends that spin at its next frame.
        /// </summary>
        public bool Rotating { get; set; }


        void Start()
        {
        }

        public void DeactivateCharms()
        {
            BoneCharmAModel.SetActive(false);
            BoneCharmBModel.SetActive(false);
            BoneCharmCModel.SetActive(false);
            BoneCharmDModel.SetActive(false);
            BoneCharmEModel.SetActive(false);
            BoneCharmFModel.SetActive(false);
            BoneCharmGModel.SetActive(false);
            BoneCharmHModel.SetActive(false);
        }

        /// <summary>
        /// Returns the hole to empty and interactive, undoing CompletePuzzle's disabling of this
        /// component, and hides every charm and particle object.
        /// </summary>
        public void ResetPuzzle()
        {
            DeactivateCharms();
            _hasCharm = false;
            _inRotateMode = false;
            _isRotating = false;
            _isComplete = false;
            _currenType = LakeCharmStonePuzzle.BoneCharmType.None;
            enabled = true;

            LoopParticleSystem.SetActive(false);
            ExplodeParticleSystem.SetActive(false);
            ParticleLight.SetActive(false);
        }

        /// <summary>
        /// Three cases allow interaction. An item in hand at an empty hole adds a charm, an empty
        /// hand at a filled hole takes it back, and an empty hand in rotate mode spins it while no
        /// spin runs. Example: in rotate mode with an item in hand it returns false, and a finished
        /// hole always returns false.
        /// </summary>
        public bool CanInteract(ItemData item)
        {
            if (_isComplete) return false;

            if (!_inRotateMode && item != null && !_hasCharm)
                return true;
            if (!_inRotateMode && item == null && _hasCharm)
                return true;
            if (_inRotateMode && item == null && !_isRotating)
                return true;

            return false;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        /// <summary>
        /// Acts according to CanInteract and returns true when it handled the interaction. When
        /// nothing happened, the result is whether the hand is empty. Example: an unknown item at
        /// an empty hole makes AddCharmToStone fail and returns false.
        /// </summary>
        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (CanInteract(pickedUpItem))
            {
                if (!_inRotateMode)
                {
                    // Add charm
                    if (!_hasCharm && pickedUpItem != null)
                    {
                        if (AddCharmToStone(pickedUpItem))
                        {

                            // Only the correct type is reported. A wrong charm is still hung and
                            // flagged but leaves the puzzle's count unchanged.
                            if (_currenType == CorrectCharmType)
                            {
                                OnCorrectCharm();
                            }

                            AudioManager.QueueEvent(LakeStonePuzzle.HangBoneSound, Fabric.EventAction.PlaySound, gameObject);

                            _hasCharm = true;

                            return true;
                        }
                    }
                    // Remove charm
                    else if (_hasCharm && pickedUpItem == null)
                    {
                        PickupCharm();

                        return true;

                    }
                }
                else
                {
                    // Rotate charm
                    if (!_isRotating)
                    {
                        RotateCharm();
                    }

                    return true;
                }
            }

            return pickedUpItem == null;
        }

        /// <summary>
        /// The flags are set before notifying the puzzle because CharmRotated may finish the puzzle
        /// and call CompletePuzzle on this hole, which clears Rotating and stops coroutines. The
        /// movement coroutine started afterwards then sees Rotating false, queues its sound and
        /// ends at once.
        /// </summary>
        private void RotateCharm()
        {
            _isRotating = true;
            Rotating = true;
            LakeStonePuzzle.CharmRotated(this);
            StartCoroutine(RotateCharmMovement());
        }

        /// <summary>
        /// Maps the item to its letter by reference, shows that model and records it as current.
        /// Example: BoneCharmC sets type C and shows BoneCharmCModel. Any other item resets the
        /// type to None, shows nothing and returns false.
        /// </summary>
        private bool AddCharmToStone(ItemData pickedUpItem)
        {
            bool addedCharm = true;

            if (pickedUpItem == BoneCharmA)
            {
                _currenType = LakeCharmStonePuzzle.BoneCharmType.A;
                BoneCharmAModel.SetActive(true);

                _currentCharm = BoneCharmAModel;
            }
            else if (pickedUpItem == BoneCharmB)
            {
                _currenType = LakeCharmStonePuzzle.BoneCharmType.B;
                BoneCharmBModel.SetActive(true);

                _currentCharm = BoneCharmBModel;
            }
            else if (pickedUpItem == BoneCharmC)
            {
                _currenType = LakeCharmStonePuzzle.BoneCharmType.C;
                BoneCharmCModel.SetActive(true);

                _currentCharm = BoneCharmCModel;
            }
            else if (pickedUpItem == BoneCharmD)
            {
                _currenType = LakeCharmStonePuzzle.BoneCharmType.D;
                BoneCharmDModel.SetActive(true);

                _currentCharm = BoneCharmDModel;
            }
            else if (pickedUpItem == BoneCharmE)
            {
                _currenType = LakeCharmStonePuzzle.BoneCharmType.E;
                BoneCharmEModel.SetActive(true);

                _currentCharm = BoneCharmEModel;
            }
            else if (pickedUpItem == BoneCharmF)
            {
                _currenType = LakeCharmStonePuzzle.BoneCharmType.F;
                BoneCharmFModel.SetActive(true);

                _currentCharm = BoneCharmFModel;
            }
            else if (pickedUpItem == BoneCharmG)
            {
                _currenType = LakeCharmStonePuzzle.BoneCharmType.G;
                BoneCharmGModel.SetActive(true);

                _currentCharm = BoneCharmGModel;
            }
            else if (pickedUpItem == BoneCharmH)
            {
                _currenType = LakeCharmStonePuzzle.BoneCharmType.H;
                BoneCharmHModel.SetActive(true);

                _currentCharm = BoneCharmHModel;
            }
            else
            {
                _currenType = LakeCharmStonePuzzle.BoneCharmType.None;

                _currentCharm = null;

                addedCharm = false;
            }

            return addedCharm;
        }

        private void PickupCharm()
        {
            // The Inventory is looked up on the root object named Director at each pickup.
            Inventory inventory = GameObject.Find("/Director").GetComponent<Inventory>();
            // Hides the current model and returns the matching item to the inventory. None hides
            // and returns nothing but still clears the state below.
            switch (_currenType)
            {
                case LakeCharmStonePuzzle.BoneCharmType.A:
                    BoneCharmAModel.SetActive(false);
                    inventory.PickupItem(BoneCharmA);
                    break;
                case LakeCharmStonePuzzle.BoneCharmType.B:
                    BoneCharmBModel.SetActive(false);
                    inventory.PickupItem(BoneCharmB);
                    break;
                case LakeCharmStonePuzzle.BoneCharmType.C:
                    BoneCharmCModel.SetActive(false);
                    inventory.PickupItem(BoneCharmC);
                    break;
                case LakeCharmStonePuzzle.BoneCharmType.D:
                    BoneCharmDModel.SetActive(false);
                    inventory.PickupItem(BoneCharmD);
                    break;
                case LakeCharmStonePuzzle.BoneCharmType.E:
                    BoneCharmEModel.SetActive(false);
                    inventory.PickupItem(BoneCharmE);
                    break;
                case LakeCharmStonePuzzle.BoneCharmType.F:
                    BoneCharmFModel.SetActive(false);
                    inventory.PickupItem(BoneCharmF);
                    break;
                case LakeCharmStonePuzzle.BoneCharmType.G:
                    BoneCharmGModel.SetActive(false);
                    inventory.PickupItem(BoneCharmG);
                    break;
                case LakeCharmStonePuzzle.BoneCharmType.H:
                    BoneCharmHModel.SetActive(false);
                    inventory.PickupItem(BoneCharmH);
                    break;
                default:
                    break;
            }

            _currentCharm = null;
            _hasCharm = false;
            _currenType = LakeCharmStonePuzzle.BoneCharmType.None;

            // Tells the puzzle to clear its correct flag for this hole, whether or not the removed
            // charm was correct.
            LakeStonePuzzle.CharmRemoved(this);
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            // Depends only on rotate mode; the ray positions passed in are not used.
            return _inRotateMode ? PlayerCrosshair.InteractSymbol.Magnifier : PlayerCrosshair.InteractSymbol.Hand;
        }

        private void OnCorrectCharm()
        {
            LakeStonePuzzle.CorrectCharmAdded(this);
        }

        /// <summary>
        /// The puzzle calls this on every hole at once. _isRotating is set here so no spin can
        /// start until RotateModeStart's intro ends, roughly 3.1 seconds later.
        /// </summary>
        public void SwitchToRotateMode()
        {
            _inRotateMode = true;
            _isRotating = true;

            StartCoroutine(RotateModeStart());
        }

        /// <summary>
        /// Stops any running spin and starts the closing animation. Disabling the component does
        /// not stop coroutines already started on it, and the BoxCollider is turned off as well.
        /// </summary>
        public void CompletePuzzle()
        {
            _isComplete = true;
            Rotating = false;
            StopAllCoroutines();
            StartCoroutine(RotateCharmEnd());

            enabled = false;
            GetComponent<BoxCollider>().enabled = false;
        }

        /// <summary>
        /// Called from the puzzle's Update when its timer runs out. Stopping all coroutines also
        /// cuts RotateCharmMovement short, so the flag is cleared here instead of at its end.
        /// </summary>
        public void StopRotating()
        {
            Rotating = false;
            _isRotating = false;

            StopAllCoroutines();

            AudioManager.QueueEvent(LakeStonePuzzle.RotateBoneSound, Fabric.EventAction.StopSound, gameObject);
        }

        /// <summary>
        /// Intro of rotate mode: after 0.5 s the particles and light come on, after 0.5 s more the
        /// burning sound starts, and 0.1 s later the spin sound starts. The charm then spins for 2
        /// s.
        /// </summary>
        IEnumerator RotateModeStart()
        {
            yield return new WaitForSeconds(0.5f);

            LoopParticleSystem.SetActive(true);
            ParticleLight.SetActive(true);

            yield return new WaitForSeconds(0.5f);

            AudioManager.QueueEvent(LakeStonePuzzle.BurningBoneSound, Fabric.EventAction.PlaySound, gameObject);

            yield return new WaitForSeconds(0.1f);

            AudioManager.QueueEvent(LakeStonePuzzle.RotateBoneSound, Fabric.EventAction.PlaySound, gameObject);

            // Counts down by frame time, so the spin lasts about 2 seconds whatever the frame
            // rate. At the default 360 degrees per second that is about two turns.
            float remainingTime = 2;
            Quaternion originaRotation = _currentCharm.transform.rotation;

            while (remainingTime > 0.0001f)
            {
                remainingTime -= Time.deltaTime;

                _currentCharm.transform.Rotate(Vector3.up, Time.deltaTime * LakeStonePuzzle.RotatingSpeed, Space.World);

                yield return null;
            }

            // Restores the start orientation so the charm ends as it began, however far the frame
            // steps turned it.
            _currentCharm.transform.rotation = originaRotation;

            // Only from here does CanInteract allow spinning.
            _isRotating = false;

            AudioManager.QueueEvent(LakeStonePuzzle.RotateBoneSound, Fabric.EventAction.StopSound, gameObject);
        }

        /// <summary>
        /// Spins the charm by frame time until StopRotating or CompletePuzzle clears Rotating.
        /// </summary>
        IEnumerator RotateCharmMovement()
        {
            AudioManager.QueueEvent(LakeStonePuzzle.RotateBoneSound, Fabric.EventAction.PlaySound, gameObject);
            while (Rotating)
            {
                _currentCharm.transform.Rotate(Vector3.up, Time.deltaTime * LakeStonePuzzle.RotatingSpeed, Space.World);

                yield return null;
            }

            _isRotating = false;
        }

        /// <summary>
        /// Closing animation: 2 s at normal speed, then 4 s at double speed. Two seconds into the
        /// fast phase the explosion starts, the loop particles stop and the completion sound is
        /// requested. Half a second later the charms vanish and the light fades. Every hole runs
        /// this, so EndEvent runs once per hole, while PlayCompletionSound plays only the first
        /// request.
        /// </summary>
        IEnumerator RotateCharmEnd()
        {
            float remainingTime = 2;

            bool particleStarted = false;
            bool charmRemoved = false;

            AudioManager.QueueEvent(LakeStonePuzzle.RotateBoneSound, Fabric.EventAction.PlaySound, gameObject);

            while (remainingTime > 0.0001f)
            {
                remainingTime -= Time.deltaTime;

                _currentCharm.transform.Rotate(Vector3.up, Time.deltaTime * LakeStonePuzzle.RotatingSpeed, Space.World);

                yield return null;
            }

            remainingTime = 4;
            while (remainingTime > 0.0001f)
            {
                remainingTime -= Time.deltaTime;

                _currentCharm.transform.Rotate(Vector3.up, Time.deltaTime * LakeStonePuzzle.RotatingSpeed * 2, Space.World);

                // The else-if keeps both steps from firing in the same frame. After a long frame
                // the removal lands one frame after the explosion.
                if (!particleStarted && remainingTime <= 2)
                {
                    particleStarted = true;
                    ExplodeParticleSystem.SetActive(true);
                    LoopParticleSystem.GetComponent<ParticleSystem>().Stop();

                    AudioManager.QueueEvent(LakeStonePuzzle.BurningBoneSound, Fabric.EventAction.StopSound, gameObject);
                    LakeStonePuzzle.PlayCompletionSound();
                }
                else if (!charmRemoved && remainingTime <= 1.5f)
                {
                    charmRemoved = true;

                    DeactivateCharms();

                    ParticleLight.GetComponent<LightFader>().FadeOut();
                    AudioManager.QueueEvent(LakeStonePuzzle.RotateBoneSound, Fabric.EventAction.StopSound, gameObject);
                }

                yield return null;
            }

            Manuscriptor.RunEvent(LakeStonePuzzle.EndEvent);

            yield return new WaitForSeconds(2);

            ExplodeParticleSystem.SetActive(false);
            LoopParticleSystem.SetActive(false);
        }

        /// <summary>
        /// Shows the model of the given charm type: the one a save holds, or by default this hole's
        /// correct charm, used when the puzzle is forced into rotating.
        /// </summary>
        public void SetCorrectCharmInPlace(LakeCharmStonePuzzle.BoneCharmType? charmType = null)
        {
            // Hides all models first so only the chosen one shows. A None type leaves every model
            // hidden and _currentCharm unchanged. Neither _hasCharm nor _currenType is set here.
            DeactivateCharms();

            switch (charmType ?? CorrectCharmType)
            {
                case LakeCharmStonePuzzle.BoneCharmType.A:
                    BoneCharmAModel.SetActive(true);
                    _currentCharm = BoneCharmAModel;
                    break;
                case LakeCharmStonePuzzle.BoneCharmType.B:
                    BoneCharmBModel.SetActive(true);
                    _currentCharm = BoneCharmBModel;
                    break;
                case LakeCharmStonePuzzle.BoneCharmType.C:
                    BoneCharmCModel.SetActive(true);
                    _currentCharm = BoneCharmCModel;
                    break;
                case LakeCharmStonePuzzle.BoneCharmType.D:
                    BoneCharmDModel.SetActive(true);
                    _currentCharm = BoneCharmDModel;
                    break;
                case LakeCharmStonePuzzle.BoneCharmType.E:
                    BoneCharmEModel.SetActive(true);
                    _currentCharm = BoneCharmEModel;
                    break;
                case LakeCharmStonePuzzle.BoneCharmType.F:
                    BoneCharmFModel.SetActive(true);
                    _currentCharm = BoneCharmFModel;
                    break;
                case LakeCharmStonePuzzle.BoneCharmType.G:
                    BoneCharmGModel.SetActive(true);
                    _currentCharm = BoneCharmGModel;
                    break;
                case LakeCharmStonePuzzle.BoneCharmType.H:
                    BoneCharmHModel.SetActive(true);
                    _currentCharm = BoneCharmHModel;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The keys are fixed strings, and the type is stored as its int value, so reordering
        /// BoneCharmType changes what existing saves load as.
        /// </summary>
        public void Save(SaveData saveData)
        {
            saveData.Put("LakeCharmStoneHole_HasCharm", _hasCharm);
            saveData.Put("LakeCharmStoneHole_InRotateMode", _inRotateMode);
            saveData.Put("LakeCharmStoneHole_IsRotating", _isRotating);
            saveData.Put("LakeCharmStoneHole_IsComplete", _isComplete);
            saveData.Put("LakeCharmStoneHole_CurrenType", (int)_currenType);
        }

        /// <summary>
        /// Each value falls back to its current field value when the key is absent.
        /// </summary>
        public void Load(SaveData saveData)
        {
            _hasCharm = saveData.GetBool("LakeCharmStoneHole_HasCharm", _hasCharm);
            _inRotateMode = saveData.GetBool("LakeCharmStoneHole_InRotateMode", _inRotateMode);
            _isRotating = saveData.GetBool("LakeCharmStoneHole_IsRotating", _isRotating);
            _isComplete = saveData.GetBool("LakeCharmStoneHole_IsComplete", _isComplete);
            _currenType = (LakeCharmStonePuzzle.BoneCharmType)saveData.GetInt("LakeCharmStoneHole_CurrenType", (int)_currenType);

            // A saved charm is shown by its saved type.
            if (_hasCharm && !_isComplete)
            {
                SetCorrectCharmInPlace(_currenType);
            }
            else
            {
                DeactivateCharms();
            }

            // Restores this hole's correct flag in the puzzle. It is skipped in rotate mode, where
            // all five reports would call OnCharmsInPlace again.
            if (!_inRotateMode && _currenType == CorrectCharmType)
            {
                OnCorrectCharm();
            }

            // For an unfinished hole in rotate mode only the light is restored; the particles and
            // the intro spin are not replayed.
            if (!_isComplete && _inRotateMode)
            {
                ParticleLight.SetActive(true);
            }
        }
    }
}
