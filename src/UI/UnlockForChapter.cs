/*
 * On enable, outside developer mode, locks the object when the unlocked chapter is below
 * UnlocksWithChapter: a Button becomes non-interactable, and any other object is deactivated.
 * Example: with chapter 2 unlocked and a value of 3, it is locked, and nothing here unlocks it.
 */
using Build;
using Game.Options;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UnlockForChapter : MonoBehaviour
    {
        public int UnlocksWithChapter;

        public void OnEnable()
        {
            if (Developer.IsDeveloper == false)
            {
                if (OptionsManager.UnlockedChapter.Value < UnlocksWithChapter)
                {
                    Button button = GetComponent<Button>();
                    if (button != null)
                    {
                        button.interactable = false;
                    }
                    else
                    {
                        gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}
