/*
 * A single grid button on a PuzzleBox. When the player uses it, it passes the press to the box,
 * which calls SwitchButtonDown or SwitchButtonUp on the neighbouring buttons. Each switch updates
 * IsPressedDown immediately and then animates the child cylinder by the box's
 * PressedRotationAngles. The box's shared CanPressButton flag is cleared while the animation runs
 * and set again when it ends.
 */
using Characters.Player;
using Director.Inventory;
using UnityEngine;

namespace Game.PuzzleBox
{
    public class PuzzleBoxButton : MonoBehaviour, IInteractable
    {
        public PuzzleBox PuzzleBox;
        public bool Invisible;
        public bool StartAsPressed;
        private GameObject _cylinder;
        public bool CanSwitch { get; set; }
        public bool IsPressedDown { get; set; }
        public int IndexX { get; set; }
        public int IndexY { get; set; }

        private void Start()
        {
            // The first child is treated as the moving cylinder. Invisible buttons hide both their
            // own renderer and the cylinder but are still part of the grid.
            _cylinder = transform.GetChild(0).gameObject;
            if (Invisible)
            {
                GetComponent<Renderer>().enabled = false;
                _cylinder.SetActive(false);
            }
        }

        public bool CanInteract(ItemData item)
        {
            // Invisible buttons cannot be pressed directly, but PressButton on the box can still
            // flip them.
            return item == null && !Invisible && PuzzleBox.CanPressButton && !PuzzleBox.IsDone;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (CanInteract(pickedUpItem))
            {
                PuzzleBox.PressButton(this);
            }

            // Reports the interaction as handled whenever the hands are empty, even if the press
            // was refused.
            return pickedUpItem == null;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }
        
        public void SwitchButtonDown()
        {
            PuzzleBox.CanPressButton = false;
            IsPressedDown = true;
            // Stops an unfinished rotation so only one animation drives the cylinder. The new
            // target is measured from wherever that rotation stopped.
            StopAllCoroutines();
            StartCoroutine(RotateTowards(-PuzzleBox.PressedRotationAngles));
        }

        public void SwitchButtonUp()
        {
            PuzzleBox.CanPressButton = false;
            IsPressedDown = false;
            StopAllCoroutines();
            StartCoroutine(RotateTowards(PuzzleBox.PressedRotationAngles));
        }

        public void SwitchTo(bool isPressed)
        {
            if (isPressed != IsPressedDown)
            {
                if (isPressed)
                {
                    SwitchButtonDown();
                }
                else
                {
                    SwitchButtonUp();
                }
               
            }
        }

        /// <summary>
        /// The target is relative to the current local rotation. At RotationSpeed 50 degrees per
        /// second, a 10-degree turn takes about 0.2 s of frames.
        /// </summary>
        private System.Collections.IEnumerator RotateTowards(Vector3 targetAngles)
        {
            // The box presses start-pressed and loaded buttons in its OnEnable, before their Start.
            if (_cylinder == null)
                _cylinder = transform.GetChild(0).gameObject;
            if (_cylinder != null)
            {
                Quaternion targetRotation = _cylinder.transform.localRotation * Quaternion.Euler(targetAngles);
                while (_cylinder.transform.localRotation != targetRotation)
                {
                    _cylinder.transform.localRotation = Quaternion.RotateTowards(_cylinder.transform.localRotation,
                        targetRotation, Time.deltaTime * PuzzleBox.RotationSpeed);
                    yield return null;
                }
            }

            // Because CanPressButton is shared, it becomes true when any one of the running
            // rotations ends.
            PuzzleBox.CanPressButton = true;
        }
    }
}
