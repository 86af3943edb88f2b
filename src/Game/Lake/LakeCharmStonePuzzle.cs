/*
 * Coordinates the five charm holes of the lake puzzle in two stages. First, each hole reports when
 * its correct charm is placed or removed, and once all five flags are set every hole is switched
 * to rotate mode and RotateEvent is run. Then each spin reports here and is checked against
 * CharmsInOrder. Completing the whole sequence finishes every hole, while Update stops all spins
 * when RotatingTime passes without a new one. ActivateCharmPuzzle and DeactivateCharmPuzzle show
 * or hide the holes, and EnterRotatingState jumps straight to the second stage.
 */
using Director;
using Sound;
using System.Collections.Generic;
using UnityEngine;
using Characters.Player;

namespace Game.Lake
{
    public class LakeCharmStonePuzzle : MonoBehaviour
    {
        public enum BoneCharmType
        {
            A,
            B,
            C,
            D,
            E,
            F,
            G,
            H,
            None
        }

        public LakeCharmStoneHole LakeCharmStoneHoleA;
        public LakeCharmStoneHole LakeCharmStoneHoleB;
        public LakeCharmStoneHole LakeCharmStoneHoleC;
        public LakeCharmStoneHole LakeCharmStoneHoleD;
        public LakeCharmStoneHole LakeCharmStoneHoleE;

        /// <summary>
        /// Order in which the holes must be spun, identified by each hole's CorrectCharmType. It
        /// must hold at least one entry, as CharmRotated indexes it at once.
        /// </summary>
        public List<BoneCharmType> CharmsInOrder;
        public string EndEvent;
        public string RotateEvent;
        public SoundEvent HangBoneSound;
        public SoundEvent RotateBoneSound;
        public SoundEvent BurningBoneSound;
        public SoundEvent CompletionSound;

        /// <summary>
        /// One flag per hole, set by CorrectCharmAdded and cleared by CharmRemoved, by
        /// OnCharmsInPlace and on activation.
        /// </summary>
        private bool _correctStoneA = false;
        private bool _correctStoneB = false;
        private bool _correctStoneC = false;
        private bool _correctStoneD = false;
        private bool _correctStoneE = false;

        /// <summary>
        /// True while the spin timeout is counting down.
        /// </summary>
        private bool _isRotating = false;

        private bool _hasPlayedCompletionSound = false;

        /// <summary>
        /// Index into CharmsInOrder of the next expected rotation; reset to 0 by a wrong rotation,
        /// on completion and on activation.
        /// </summary>
        private int _currentRotatingIndex = 0;
        private float _rotatingTimer = 0;
        /// <summary>
        /// Seconds allowed between spins before all holes stop.
        /// </summary>
        public float RotatingTime = 3;
        /// <summary>
        /// Degrees per second used by the holes' spins; the closing spin doubles it.
        /// </summary>
        public float RotatingSpeed = 360;

        void Start()
        {
        }

        void Update()
        {
            // The timer restarts on each spin, so the holes keep spinning until RotatingTime
            // passes with no new spin. A timeout leaves the index as it is.
            if (_isRotating)
            {
                _rotatingTimer -= Time.deltaTime;
                if (_rotatingTimer <= 0)
                {
                    LakeCharmStoneHoleA.StopRotating();
                    LakeCharmStoneHoleB.StopRotating();
                    LakeCharmStoneHoleC.StopRotating();
                    LakeCharmStoneHoleD.StopRotating();
                    LakeCharmStoneHoleE.StopRotating();

                    _isRotating = false;
                }
            }
        }

        /// <summary>
        /// Every hole calls this during its closing animation. The flag lets only the first call
        /// play until ActivateCharmPuzzle clears it.
        /// </summary>
        public void PlayCompletionSound()
        {
            if (!_hasPlayedCompletionSound)
            {
                _hasPlayedCompletionSound = true;

                AudioManager.QueueEvent(CompletionSound, Fabric.EventAction.PlaySound, PlayerCamera.Instance.Camera.gameObject);
            }
        }

        /// <summary>
        /// Sets the flag of the matching hole; a hole that is none of the five sets nothing. Stage
        /// two begins on whichever call makes all five flags true, in any order.
        /// </summary>
        public void CorrectCharmAdded(LakeCharmStoneHole lakeCharmStoneHole)
        {
            if (lakeCharmStoneHole == LakeCharmStoneHoleA)
            {
                _correctStoneA = true;
            }
            else if (lakeCharmStoneHole == LakeCharmStoneHoleB)
            {
                _correctStoneB = true;
            }
            else if (lakeCharmStoneHole == LakeCharmStoneHoleC)
            {
                _correctStoneC = true;
            }
            else if (lakeCharmStoneHole == LakeCharmStoneHoleD)
            {
                _correctStoneD = true;
            }
            else if (lakeCharmStoneHole == LakeCharmStoneHoleE)
            {
                _correctStoneE = true;
            }

            if (_correctStoneA && _correctStoneB && _correctStoneC && _correctStoneD && _correctStoneE)
            {
                OnCharmsInPlace();
            }
        }

        /// <summary>
        /// Example with CharmsInOrder C, A, E: spinning the C hole moves the index to 1 and the A
        /// hole to 2, then a B hole resets it to 0. A wrong spin counts for nothing even if it is
        /// first in order, so spinning C and then C again leaves the index at 0.
        /// </summary>
        public void CharmRotated(LakeCharmStoneHole lakeCharmStoneHole)
        {
            if (lakeCharmStoneHole.CorrectCharmType == CharmsInOrder[_currentRotatingIndex])
            {
                _currentRotatingIndex++;
            }
            else
            {
                _currentRotatingIndex = 0;
            }

            // Each spin restarts the timeout.
            _rotatingTimer = RotatingTime;
            _isRotating = true;

            // On the last correct spin the timeout is turned off, so Update does not call
            // StopRotating on holes that are now running their closing animation.
            if (_currentRotatingIndex == CharmsInOrder.Count)
            {
                OnCharmsRotating();
                _isRotating = false;
                _currentRotatingIndex = 0;
            }
        }

        void OnCharmsInPlace()
        {
            LakeCharmStoneHoleA.SwitchToRotateMode();
            LakeCharmStoneHoleB.SwitchToRotateMode();
            LakeCharmStoneHoleC.SwitchToRotateMode();
            LakeCharmStoneHoleD.SwitchToRotateMode();
            LakeCharmStoneHoleE.SwitchToRotateMode();

            // The flags are cleared once stage two begins, since rotate mode no longer reads them.
            _correctStoneA = false;
            _correctStoneB = false;
            _correctStoneC = false;
            _correctStoneD = false;
            _correctStoneE = false;

            Manuscriptor.RunEvent(RotateEvent);

            Debug.Log("Charms in place");
        }

        void OnCharmsRotating()
        {
            LakeCharmStoneHoleA.CompletePuzzle();
            LakeCharmStoneHoleB.CompletePuzzle();
            LakeCharmStoneHoleC.CompletePuzzle();
            LakeCharmStoneHoleD.CompletePuzzle();
            LakeCharmStoneHoleE.CompletePuzzle();

            Debug.Log("Charms rotating");
        }

        public void CharmRemoved(LakeCharmStoneHole lakeCharmStoneHole)
        {
            if (lakeCharmStoneHole == LakeCharmStoneHoleA)
            {
                _correctStoneA = false;
            }
            else if (lakeCharmStoneHole == LakeCharmStoneHoleB)
            {
                _correctStoneB = false;
            }
            else if (lakeCharmStoneHole == LakeCharmStoneHoleC)
            {
                _correctStoneC = false;
            }
            else if (lakeCharmStoneHole == LakeCharmStoneHoleD)
            {
                _correctStoneD = false;
            }
            else if (lakeCharmStoneHole == LakeCharmStoneHoleE)
            {
                _correctStoneE = false;
            }
        }

        /// <summary>
        /// Hides every hole object, which also stops any coroutines running on them, and hides all
        /// charm models.
        /// </summary>
        public void DeactivateCharmPuzzle()
        {
            LakeCharmStoneHoleA.gameObject.SetActive(false);
            LakeCharmStoneHoleB.gameObject.SetActive(false);
            LakeCharmStoneHoleC.gameObject.SetActive(false);
            LakeCharmStoneHoleD.gameObject.SetActive(false);
            LakeCharmStoneHoleE.gameObject.SetActive(false);

            LakeCharmStoneHoleA.DeactivateCharms();
            LakeCharmStoneHoleB.DeactivateCharms();
            LakeCharmStoneHoleC.DeactivateCharms();
            LakeCharmStoneHoleD.DeactivateCharms();
            LakeCharmStoneHoleE.DeactivateCharms();
        }

        /// <summary>
        /// Shows and resets every hole and clears this class's progress so the puzzle starts again
        /// from empty.
        /// </summary>
        public void ActivateCharmPuzzle()
        {
            LakeCharmStoneHoleA.gameObject.SetActive(true);
            LakeCharmStoneHoleB.gameObject.SetActive(true);
            LakeCharmStoneHoleC.gameObject.SetActive(true);
            LakeCharmStoneHoleD.gameObject.SetActive(true);
            LakeCharmStoneHoleE.gameObject.SetActive(true);

            LakeCharmStoneHoleA.ResetPuzzle();
            LakeCharmStoneHoleB.ResetPuzzle();
            LakeCharmStoneHoleC.ResetPuzzle();
            LakeCharmStoneHoleD.ResetPuzzle();
            LakeCharmStoneHoleE.ResetPuzzle();

            _correctStoneA = false;
            _correctStoneB = false;
            _correctStoneC = false;
            _correctStoneD = false;
            _correctStoneE = false;

            _hasPlayedCompletionSound = false;
            _currentRotatingIndex = 0;
        }

        /// <summary>
        /// Shows each hole's correct model and starts stage two directly, without the placement
        /// reports. The holes' own charm flags and types are not set by this path.
        /// </summary>
        public void EnterRotatingState()
        {
            LakeCharmStoneHoleA.SetCorrectCharmInPlace();
            LakeCharmStoneHoleB.SetCorrectCharmInPlace();
            LakeCharmStoneHoleC.SetCorrectCharmInPlace();
            LakeCharmStoneHoleD.SetCorrectCharmInPlace();
            LakeCharmStoneHoleE.SetCorrectCharmInPlace();

            OnCharmsInPlace();
        }
    }
}
