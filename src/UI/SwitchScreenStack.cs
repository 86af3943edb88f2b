using System.Linq;
using UI;
using Characters.Player;
using Game.Options;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SwitchScreenStack : MonoBehaviour
    {
        public bool SaveOnExit;
        public GameObject OtherScreen;
        public Dropdown[] CheckDropDownsBeforeBack;

        private int _closedFrame = -1;

        public void Update()
        {
            if (Game.LRInput.GetButtonDown("Cancel") || Game.LRInput.GetButtonDown("ControllerBack"))
            {
                // Only the innermost screen reacts, since any active nested stack below this one
                // makes the count greater than 1, and one that closed this frame keeps the others
                // open; Back is also ignored while a dropdown list is open.
                if (GetComponentsInChildren<SwitchScreenStack>().Length == 1 && HasDropdownOpen() == false
                    && GetComponentsInChildren<SwitchScreenStack>(true).All(p => p._closedFrame != Time.frameCount))
                {
                    _closedFrame = Time.frameCount;
                    CloseScreen();
                }
            }
        }

        private bool HasDropdownOpen()
        {
            if (CheckDropDownsBeforeBack == null)
                return false;
            
            // An open Dropdown creates a child named "Dropdown List".
            bool hasDropdownOpen = CheckDropDownsBeforeBack.Any(p => p.transform.Find("Dropdown List") != null);

            return hasDropdownOpen;
        }

        public void CloseScreen()
        {
            if (OtherScreen != null)
            {
                OtherScreen.SetActive(true);
            }

            gameObject.SetActive(false);


            // Options are saved after the screen is hidden.
            if (SaveOnExit)
            {
                OptionsManager.SaveStatic();
            }
        }
    }
}
