/*
 * Shows its Text only while SaveGameManager.CanSave is false, so blocked saves are visible during
 * development.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SaveGame
{
    /// <summary>
    /// Displayes when a save is blocked for debugging purposes. 
    /// </summary>
    public class SaveBlockDebugText : MonoBehaviour
    {
        private Text _TextMesh;

        public void OnEnable()
        {
            // In a release player this object is removed, so the text never appears there.
            if (!Application.isEditor && !Debug.isDebugBuild)
            {
                Destroy(gameObject);
                return;
            }

            _TextMesh = GetComponent<Text>();
        }

        public void Update()
        {
            _TextMesh.enabled = !SaveGameManager.CanSave;
        }
    }
}
