/*
 * Shows and hides a set of scene objects around a box trigger. In play mode Awake hides the
 * objects and builds a hidden companion object with a padded trigger box and the same object list.
 * Entering the original box with the Player tag shows the objects, and leaving the larger padded
 * box hides them, so they do not flicker at the edge. A tag on the companion makes its own Awake
 * set it up only as the hider.
 */
using UnityEngine;
using Util;

namespace Rendering
{
    [RequireComponent(typeof(BoxCollider))]
    [ExecuteInEditMode]
    class LoadPartOfScene : MonoBehaviour
    {
        private const int PlayerTriggerLayer = 11; //Layer 11 is the trigger layer
        private BoxCollider _collider;
        public GameObject[] SceneObjects;
        public Vector2 PadX;
        public Vector2 PadZ;

        /// <summary>
        /// True for the original box, which shows objects on enter; false for the companion, which
        /// hides them on exit.
        /// </summary>
        private bool IsEnabler { get; set; }


        public void Awake()
        {
            gameObject.layer = PlayerTriggerLayer;
            // The companion's tag is set before AddComponent, so its Awake, which runs inside
            // AddComponent, takes this branch and makes no further companion.
            if (gameObject.CompareTag("LoadPartOfSceneDisabler"))
            {
                IsEnabler = false;
                return;
            }
            _collider = GetComponent<BoxCollider>();
            _collider.isTrigger = true;
            IsEnabler = true;

            // In edit mode only the trigger setup runs, so the objects stay visible and no
            // companion is made.
            if (!Application.isPlaying)
            {
                return;
            }

            foreach (GameObject sceneObject in SceneObjects)
            {
                sceneObject.SetActive(false);
            }

            GameObject attachedObject = new GameObject(name + "Disabler");
            attachedObject.tag = "LoadPartOfSceneDisabler";
            attachedObject.transform.parent = transform.parent;
            attachedObject.transform.localPosition = transform.localPosition;
            attachedObject.transform.localRotation = transform.localRotation;
            attachedObject.transform.localScale = transform.localScale;
            // The companion is neither shown in the hierarchy nor saved with the scene.
            attachedObject.hideFlags = HideFlags.HideAndDontSave;
            LoadPartOfScene loadPart = attachedObject.AddComponent<LoadPartOfScene>();
            loadPart.SceneObjects = SceneObjects;

            // RequireComponent added this BoxCollider when the component was added.
            BoxCollider boxCollider = attachedObject.GetComponent<BoxCollider>();
            boxCollider.isTrigger = true;
            // The padded box reaches PadX.x / PadZ.x past the low sides and PadX.y / PadZ.y past the
            // high sides, so its centre moves by half their difference.
            boxCollider.center = _collider.center + new Vector3((PadX.y - PadX.x) / 2f, 0f, (PadZ.y - PadZ.x) / 2f);
            boxCollider.size = CalculateDisableColliderSize();
        }

        /// <summary>
        /// Example: size (10, 4, 10) with PadX (2, 4) and PadZ (0, 0) gives (16, 4, 10); height is
        /// never padded.
        /// </summary>
        private Vector3 CalculateDisableColliderSize()
        {
            return _collider.size + new Vector3(PadX.x + PadX.y, 0.0f, PadZ.x + PadZ.y);
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!Application.isPlaying)
            {
                return;
            }
            if (IsEnabler && other.tag.Equals("Player"))
            {
                SetGameObjectsVisible(true);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (!Application.isPlaying)
            {
                return;
            }
            if (!IsEnabler && other.tag.Equals("Player"))
            {
                SetGameObjectsVisible(false);
            }
        }

        private void SetGameObjectsVisible(bool visible)
        {

            foreach (GameObject sceneObject in SceneObjects)
            {
                // Null entries and objects already in the wanted state are left alone.
                if (sceneObject != null && sceneObject.activeSelf != visible)
                {
                    sceneObject.SetActive(visible);
                }
            }
        }

        private void OnDrawGizmosSelected()
        {
            _collider = GetComponent<BoxCollider>();
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.color = new Color(0.1f, 0.9f, 0.7f, 0.5f);
            // Drawn in the transform's space: first the trigger box, then the padded size around
            // the same centre.
            Gizmos.DrawCube(_collider.center, _collider.size);
            Gizmos.color = new Color(0.9f, 0.2f, 0.4f, 0.5f);
            Gizmos.DrawCube(_collider.center, CalculateDisableColliderSize());
        }

    }
}
