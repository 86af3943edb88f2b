/*
 * Makes the attached Button non-interactable each time it is enabled while no save file exists; it
 * never re-enables the button.
 */
using SaveGame;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    internal class RemoveIfNoSaveGame : MonoBehaviour
    {
        public void OnEnable()
        {
            if (SaveGameManager.SaveFileExist == false)
            {
                GetComponent<Button>().interactable = false;
            }
        }
    }
}
