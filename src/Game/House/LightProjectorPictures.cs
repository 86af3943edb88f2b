/*
 * Handles the projector's picture disc. Placing the disc item shows the disc model, tells the
 * projector pictures are fitted and turns the disc once, and each empty-handed use turns it to the
 * next picture. Every turn advances the projector's picture through SwitchPicture and rotates the
 * model by RotationAmount degrees at a speed that builds up. The grid cylinder item can also be
 * placed here; it is passed on to LightProjectorCylinder.
 */
using Characters.Player;
using Characters.Player.MovementState;
using Director.Inventory;
using UnityEngine;

namespace Game.House
{
    public class LightProjectorPictures : UnityEngine.MonoBehaviour, IInteractable
    {
        public LightProjector LightProjector;
        public LightProjectorCylinder LightProjectorCylinder;
        public GameObject PictureDiscModel;
        public ItemData PictureDiscItem;
        public float RotationAmount = 45f;
        public float RotationSpeed = 50f;
        public float RotationSpeedChange = 1f;

        private bool _isRotating;

        // Use this for initialization
        void Start()
        {
            _isRotating = false;
        }

        public bool CanInteract(ItemData item)
        {
            // An empty hand can turn the disc only once it is fitted and while no light fade or
            // disc turn is running, so turns never overlap.
            return (item != null && LightProjector.HasPictures == false) || (item == null && LightProjector.HasPictures && !LightProjector.IsSwitching && !_isRotating);
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, Characters.Player.PlayerCrosshair.CrosshairType icon)
        {
            if (CanInteract(pickedUpItem))
            {
                if (pickedUpItem != null)
                {
                    if (pickedUpItem == PictureDiscItem)
                    {
                        PlaceDisc();

                        return true;
                    }
                    else if (pickedUpItem == LightProjectorCylinder.GridCylinderItem)
                    {
                        LightProjectorCylinder.PlaceLens();

                        return true;
                    }

                    // Any other held item is refused.
                    return false;
                }
                else
                {
                    Rotate();
                }
            }

            // Refused empty-handed uses still return true.
            return pickedUpItem == null;
        }

        private void Rotate()
        {
            _isRotating = true;
            LightProjector.SwitchPicture();
            StartCoroutine(RotateDisc());
        }

        public void PlaceDisc()
        {
            PictureDiscModel.SetActive(true);
            LightProjector.AddPictureDisc();

            Rotate();
        }

        public Characters.Player.PlayerCrosshair.InteractSymbol GetInteractSymbol(UnityEngine.Vector3 rayStartPosition, UnityEngine.Vector3 intersectPosition)
        {
            return Characters.Player.PlayerCrosshair.InteractSymbol.RotationLeft;
        }

        private System.Collections.IEnumerator RotateDisc()
        {
            // The target is fixed when the turn starts, relative to the current rotation, so each
            // turn adds RotationAmount about the local X axis; at 45 degrees, eight turns bring
            // the disc back to where it started.
            var target = PictureDiscModel.transform.localRotation * Quaternion.Euler(RotationAmount, 0, 0);
            float speed = 0;

            // Unity's Quaternion equality allows a small tolerance, so the loop ends near the
            // target and the line after it snaps the rotation exactly.
            while (PictureDiscModel.transform.localRotation != target)
            {
                // Speed starts at 0 and rises by RotationSpeedChange per second toward
                // RotationSpeed degrees per second. With the field defaults of 1 and 50, a 45
                // degree turn takes about 9.5 seconds and ends at about 9.5 degrees per second,
                // well below the cap.
                speed = Mathf.MoveTowards(speed, RotationSpeed, Time.deltaTime * RotationSpeedChange);
                PictureDiscModel.transform.localRotation = Quaternion.RotateTowards(PictureDiscModel.transform.localRotation, target, Time.deltaTime * speed);
                yield return null;
            }

            PictureDiscModel.transform.localRotation = target;
            _isRotating = false;
        }
    }
}
