/*
 * Pauses the game while this menu object is active and resumes it when the object is deactivated.
 * OnEnable lowers audio, stops time, and pauses the three subtitle systems and dialog; OnDisable
 * undoes each. Quit clears shared toggle and music-zone state, resets sounds at once and loads the
 * main menu scene.
 */
using Assets.Scripts.Sound;
using Game;
using Sound;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UI
{
    public class InGameMenu : MonoBehaviour
    {
        public float FadeVolumeOverTime = 1;

        /// <summary>
        /// Set by Quit so the OnDisable that follows skips the faded audio reset, since Quit
        /// already reset sounds with zero fade.
        /// </summary>
        private bool _isQuiting;

        public void Quit()
        {
            _isQuiting = true;
            ToggableGameObject.Clear();
            MusicManager.ClearZones();
            AudioManager.ResetSounds(0);
            SceneManager.LoadScene("mainMenu");
        }

        private void OnDisable()
        {
            StopAllCoroutines();
            if (!_isQuiting)
            {
                AudioManager.ResetSounds(FadeVolumeOverTime);
            }

            Time.timeScale = 1f;
            PuzzleBoxSubtitles.Paused = false;
            SubTitles.Paused = false;
            RetrospectSubtitles.Paused = false;
            DialogManager.UnPauseDialog();
        }

        private void OnEnable()
        {
            AudioManager.LowerVolume(FadeVolumeOverTime, true);
            StopAllCoroutines();
            Time.timeScale = 0f;
            PuzzleBoxSubtitles.Paused = true;
            SubTitles.Paused = true;
            RetrospectSubtitles.Paused = true;
            DialogManager.PauseDialog();
        }
    }
}
