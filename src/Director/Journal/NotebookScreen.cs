/*
 * Controls the notebook's three tabs: notes, hints and objectives. Each tab has an active and an
 * inactive button object. The tab that is open shows its inactive object and hides its clickable
 * one, so a hidden button marks the current tab. Controller page inputs move between tabs by
 * invoking the neighbouring button's onClick, as a mouse click would. Opening the notebook fades
 * the game audio down, and closing it restores the audio over the same time.
 */
namespace Director.Journal
{
    using UnityEngine;
    using UnityEngine.UI;

    using Assets.Scripts.Sound;
    using Game;
    using Sound;
    using UI;

    public class NotebookScreen : MonoBehaviour
    {
        public MusicTheme Theme;
        public int Level;
        public float Volume;

        public GameObject NoteButton;
        public GameObject NoteInactiveButton;
        public GameObject HintsButton;
        public GameObject HintsInactiveButton;
        public GameObject ObjectivesButton;
        public GameObject ObjectivesInactiveButton;

        /// <summary>
        /// Duration passed to AudioManager when the volume is lowered on open and restored on
        /// close.
        /// </summary>
        public float FadeVolumeOverTime = 1f;

        public Sound.SoundEvent ButtonClickSound;

        private void Awake()
        {
        }

        private void OnEnable()
        {
            AudioManager.LowerVolume(FadeVolumeOverTime, true);
        }

        private void OnDisable()
        {
            AudioManager.ResetSounds(FadeVolumeOverTime);
        }

        /// <summary>
        /// Notes tab is open: only its button shows the inactive variant.
        /// </summary>
        public void UpdateNotesButtons()
        {
            NoteButton.SetActive(false);
            NoteInactiveButton.SetActive(true);

            HintsButton.SetActive(true);
            HintsInactiveButton.SetActive(false);

            ObjectivesButton.SetActive(true);
            ObjectivesInactiveButton.SetActive(false);
        }

        /// <summary>
        /// Hints tab is open: only its button shows the inactive variant.
        /// </summary>
        public void UpdateHintsButtons()
        {
            NoteButton.SetActive(true);
            NoteInactiveButton.SetActive(false);

            HintsButton.SetActive(false);
            HintsInactiveButton.SetActive(true);

            ObjectivesButton.SetActive(true);
            ObjectivesInactiveButton.SetActive(false);
        }

        /// <summary>
        /// Objectives tab is open: only its button shows the inactive variant.
        /// </summary>
        public void UpdateObjectivesButtons()
        {
            NoteButton.SetActive(true);
            NoteInactiveButton.SetActive(false);

            HintsButton.SetActive(true);
            HintsInactiveButton.SetActive(false);

            ObjectivesButton.SetActive(false);
            ObjectivesInactiveButton.SetActive(true);
        }

        public void ButtonClicked()
        {
            AudioManager.QueueEvent(ButtonClickSound);
        }

        private void Update()
        {
            // Tab switching is skipped while a note is being read, and it only runs when a
            // controller is connected.
            if (LRInput.HasController() && !GUIWindowHandler.Instance.IsReadingNote())
            {
                if (LRInput.GetButtonDown("NextPage"))
                {
                    NextTab();
                }
                else if (LRInput.GetButtonDown("PreviousPage"))
                {
                    PreviousTab();
                }
            }
        }

        /// <summary>
        /// Notes goes to hints, and hints goes to objectives. On the objectives tab neither check
        /// matches, so nothing happens.
        /// </summary>
        private void NextTab()
        {
            if (!NoteButton.activeInHierarchy)
            {
                HintsButton.GetComponent<Button>().onClick.Invoke();
            }
            else if (!HintsButton.activeInHierarchy)
            {
                ObjectivesButton.GetComponent<Button>().onClick.Invoke();
            }

        }

        /// <summary>
        /// Hints goes to notes, and objectives goes to hints. On the notes tab neither check
        /// matches, so nothing happens.
        /// </summary>
        private void PreviousTab()
        {
            if (!HintsButton.activeInHierarchy)
            {
                NoteButton.GetComponent<Button>().onClick.Invoke();
            }
            else if (!ObjectivesButton.activeInHierarchy)
            {
                HintsButton.GetComponent<Button>().onClick.Invoke();
            }
        }
    }
}
