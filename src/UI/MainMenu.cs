/*
 * Sets up the main menu each time it is enabled. It additively loads the event-system and sound
 * scenes if they are absent, hides every child except the input blocker, then opens the welcome
 * menu on first launch or the start menu otherwise. The first-launch flag is cleared and saved
 * right away, so later enables go to the start menu.
 */
using Game.Options;
using Sound;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UI
{
    public class MainMenu : MonoBehaviour
    {
        public Transform StartInMenu, WelcomeMenu, DarkBackgroundImage, BackgroundImage, InputBlocker;
        public SoundEvent OnClickSoundEvent;

        public void OnEnable()
        {
            if (!SceneManager.GetSceneByName("eventSystem").IsValid())
            {
                SceneManager.LoadScene("eventSystem", LoadSceneMode.Additive);
            }
            // The sound scene is loaded only when no root object named MusicManager exists. If one
            // already exists, sounds are muted instead.
            if (!GameObject.Find("/MusicManager"))
            {
                SceneManager.LoadScene("soundEngines", LoadSceneMode.Additive);
            }
            else
            {
                AudioManager.MuteSounds();
            }

            // Children other than InputBlocker are deactivated; InputBlocker's active state is
            // left as it is.
            for (var i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i) != InputBlocker)
                {
                    transform.GetChild(i).gameObject.SetActive(false);
                }
            }

            if (OptionsManager.FirstLaunch.Value)
            {
                OptionsManager.FirstLaunch.Value = false;
                OptionsManager.SaveStatic();
                WelcomeMenu.gameObject.SetActive(true);
            }
            else
            {
                StartInMenu.gameObject.SetActive(true);
            }

            DarkBackgroundImage.gameObject.SetActive(true);
            BackgroundImage.gameObject.SetActive(true);

            // Restores normal time, which InGameMenu sets to 0 while it is open.
            Time.timeScale = 1f;
        }

        private void OnDisable()
        {
            AudioManager.ResetSounds(0f);
        }

        public void PlayClickSound()
        {
            AudioManager.QueueEvent(OnClickSoundEvent);
        }
    }
}
