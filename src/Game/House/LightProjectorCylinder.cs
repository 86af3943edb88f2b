/*
 * Handles the projector's lens slot, where the grid cylinder item is placed or taken back. A held
 * grid cylinder is placed here, and a held picture disc is passed to LightProjectorPictures.
 * Taking the lens with an empty hand hides its model, returns the item to the Director's
 * Inventory, removes the projector's lens and turns the light off. The lens model's first material
 * is swapped for a copy whose emissive color fades up when a lit projector gets its lens and fades
 * down when the lens is taken. OnEnable registers this component as the projector's Lens, which
 * TurnOnLight uses to start the fade.
 */
using Director.Inventory;
using Sound;
using System.Collections;
using UnityEngine;

namespace Game.House
{
    public class LightProjectorCylinder : UnityEngine.MonoBehaviour, IInteractable
    {
        public LightProjector LightProjector;
        public LightProjectorPictures LightProjectorPictures;
        public GameObject GridCylinderModel;
        public ItemData GridCylinderItem;

        private Material _originalMaterial;
        private Material _emissiveFadeMaterial;
        private Color _emissiveOriginalColor, _currentEmissiveColor;

        private void OnEnable()
        {
            // A copy of the projector's lens material, so the fade doesn't change the shared
            // asset; LightProjector must already be assigned when OnEnable runs.
            _emissiveFadeMaterial = new Material(LightProjector.LensEmissiveMaterial);
            _emissiveOriginalColor = LightProjector.LensEmissiveMaterial.GetColor(LightProjector.EmissiveColorName);

            LightProjector.Lens = this;
            // Kept so FadeOutEmmisive can restore the model's look after fading.
            _originalMaterial = GridCylinderModel.GetComponent<Renderer>().materials[0];
        }

        public bool CanInteract(ItemData item)
        {
            // A held item is accepted only while no lens is fitted, and an empty hand only while
            // one is; which item it is gets checked in UseItem.
            return (item != null && LightProjector.HasLens == false) || (item == null && LightProjector.HasLens == true);
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(Characters.Player.PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, Characters.Player.PlayerCrosshair.CrosshairType icon)
        {
            // UseItem doesn't call CanInteract; a held item is compared directly with the two
            // placeable items, and any other item is refused.
            if (pickedUpItem != null)
            {
                if (pickedUpItem == GridCylinderItem)
                {
                    PlaceLens();

                    return true;
                }
                else if (pickedUpItem == LightProjectorPictures.PictureDiscItem)
                {
                    LightProjectorPictures.PlaceDisc();

                    return true;
                }

                return false;
            }
            else
            {
                // Acts only while the lens model is shown, so an empty-hand use with no lens does
                // nothing but still returns true.
                if (GridCylinderModel.activeInHierarchy)
                {
                    GridCylinderModel.SetActive(false);
                    // Finds the Inventory on a root object named Director by path on every use, so
                    // that object must exist.
                    var inventory = GameObject.Find("/Director").GetComponent<Inventory>();
                    inventory.PickupItem(GridCylinderItem);
                    // The grid is removed before the light is turned off, so TurnOffLight fades
                    // out the light that SwitchCurrentLight picked for the no-lens case.
                    LightProjector.RemoveGrid();
                    LightProjector.TurnOffLight();
                    // The fade-out starts from _currentEmissiveColor; if the lens was never lit,
                    // it only restores the original material.
                    StartCoroutine(FadeOutEmmisive());
                }

                return true;
            }
        }

        /// <summary>
        /// Shows the model and tells the projector a lens is fitted. The emissive fade starts here
        /// only if the light is already on; otherwise TurnOnLight starts it through Lens.
        /// </summary>
        public void PlaceLens()
        {
            AudioManager.QueueEvent(LightProjector.PlaceCylinderSound, gameObject: GridCylinderModel);

            GridCylinderModel.SetActive(true);
            LightProjector.AddGrid();

            if (LightProjector.IsOn)
            {
                StartFade();
            }
        }

        public Characters.Player.PlayerCrosshair.InteractSymbol GetInteractSymbol(UnityEngine.Vector3 rayStartPosition, UnityEngine.Vector3 intersectPosition)
        {
            return Characters.Player.PlayerCrosshair.InteractSymbol.Hand;
        }

        public void StartFade()
        {
            StartCoroutine(FadeEmissive());
        }

        private System.Collections.IEnumerator FadeEmissive()
        {
            _emissiveFadeMaterial.SetColor(LightProjector.EmissiveColorName, Color.black);
            _currentEmissiveColor = Color.black;

            var materialArray = GridCylinderModel.GetComponent<Renderer>().materials;
            materialArray[0] = _emissiveFadeMaterial;
            GridCylinderModel.GetComponent<Renderer>().materials = materialArray;

            while (_currentEmissiveColor != _emissiveOriginalColor)
            {
                _currentEmissiveColor = Vector4.MoveTowards(_currentEmissiveColor, _emissiveOriginalColor, Time.deltaTime * 5f);
                _emissiveFadeMaterial.SetColor(LightProjector.EmissiveColorName, _currentEmissiveColor);
                yield return null;
            }
        }

        private System.Collections.IEnumerator FadeOutEmmisive()
        {
            while (_currentEmissiveColor != Color.black)
            {
                _currentEmissiveColor = Vector4.MoveTowards(_currentEmissiveColor, Color.black, Time.deltaTime * 5f);
                _emissiveFadeMaterial.SetColor(LightProjector.EmissiveColorName, _currentEmissiveColor);
                yield return null;
            }

            _emissiveFadeMaterial.SetColor(LightProjector.EmissiveColorName, Color.black);
            _currentEmissiveColor = Color.black;

            var materialArray = GridCylinderModel.GetComponent<Renderer>().materials;
            materialArray[0] = _originalMaterial;
            GridCylinderModel.GetComponent<Renderer>().materials = materialArray;
        }
    }
}
