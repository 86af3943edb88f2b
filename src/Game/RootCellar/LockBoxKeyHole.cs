/*
 * Handles one keyhole of a lock box: it takes any item tagged RootCellarKey, shows it in the
 * ShowKey model and turns it. The assigned Key turns a quarter turn to 90 degrees, while any other
 * tagged key jiggles and returns to 0. Open reports true once the right key sits in the hole and
 * no turn is playing; LockBoxLid polls this, and LockOpen then freezes the keyhole. An empty hand
 * takes the inserted key back into the inventory.
 */
using System.Collections;
using System.Linq;
using Characters.Player;
using Director.Inventory;
using UnityEngine;

namespace Game.RootCellar
{
    public class LockBoxKeyHole : MonoBehaviour, IInteractable
    {
        public Director.Inventory.ItemData Key;
        /// <summary>
        /// False while a turn animation plays, so the lid waits for the key to finish turning.
        /// </summary>
        public bool Open { get { return !_isAnimating && _currentKey == this.Key; } }
        public GameObject ShowKey;

        private Director.Inventory.ItemData _currentKey;
        private MeshFilter _keyFilter;
        private MeshRenderer _keyRenderer;
        private bool _lockedOpen;
        private bool _isAnimating;

        public void OnEnable()
        {
            // ShowKey must carry a MeshRenderer; the key model is shown and hidden through its
            // GameObject.
            _keyFilter = this.ShowKey.GetComponent<MeshFilter>();
            _keyRenderer = this.ShowKey.GetComponent<MeshRenderer>();
            _isAnimating = false;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            // After LockOpen the keyhole ignores all use, so keys can no longer be taken out.
            if (_lockedOpen) return false;

            if (pickedUpItem == null)
            {
                return this.UseEmptyHanded(playerInteractData);
            }

            // Only one key fits at a time, and items without the RootCellarKey tag are refused.
            if (_currentKey == null && pickedUpItem.Tags.Contains("RootCellarKey"))
            {
                _currentKey = pickedUpItem;
                _keyRenderer.gameObject.SetActive(true);
                // Resets the model, since a successful turn leaves it at 90 degrees.
                _keyRenderer.transform.localRotation = Quaternion.identity;

                if (_currentKey == this.Key)
                {
                    StartCoroutine(SuccessAnimation());
                }
                else
                {
                    StartCoroutine(FailAnimation());
                }

                return true;
            }

            return false;
        }

        public bool UseEmptyHanded(PlayerCamera.PlayerInteractData playerInteractData)
        {
            // Returns false when the hole is empty; otherwise the key goes straight into the
            // Director's Inventory.PickedUpItems list and the model is hidden.
            if (_currentKey == null) return false;

            var inventory = GameObject.Find("/Director").GetComponent<Director.Inventory.Inventory>();
            inventory.PickedUpItems.Add(_currentKey);

            _currentKey = null;
            _keyRenderer.gameObject.SetActive(false);

            _currentKey = null;

            return true;
        }

        public bool CanInteract(ItemData item)
        {
            // Blocks inserting or taking out a key while the turn is animating.
            return !_isAnimating && !_lockedOpen;
        }

        private IEnumerator SuccessAnimation()
        {
            _isAnimating = true;
            yield return new WaitForRotation(_keyRenderer.transform, Quaternion.Euler(0f, 0f, 90f), 180f, true);
            _isAnimating = false;
        }

        private IEnumerator FailAnimation()
        {
            // Rocks between 60 and 40 or 50 degrees, then turns back to 0 before _isAnimating is
            // cleared and the key can be removed.
            _isAnimating = true;
            yield return new WaitForRotation(_keyRenderer.transform, Quaternion.Euler(0f, 0f, 60f), 180f, true);
            yield return new WaitForRotation(_keyRenderer.transform, Quaternion.Euler(0f, 0f, 40f), 180f, true);
            yield return new WaitForRotation(_keyRenderer.transform, Quaternion.Euler(0f, 0f, 60f), 180f, true);
            yield return new WaitForRotation(_keyRenderer.transform, Quaternion.Euler(0f, 0f, 50f), 180f, true);
            yield return new WaitForRotation(_keyRenderer.transform, Quaternion.Euler(0f, 0f, 60f), 180f, true);
            yield return new WaitForRotation(_keyRenderer.transform, Quaternion.Euler(0f, 0f, 50f), 180f, true);
            yield return new WaitForRotation(_keyRenderer.transform, Quaternion.Euler(0f, 0f, 60f), 180f, true);
            yield return new WaitForRotation(_keyRenderer.transform, Quaternion.Euler(0f, 0f, 0f), 180f, true);

            _isAnimating = false;
        }

        public void LockOpen()
        {
            _lockedOpen = true;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }
    }
}
