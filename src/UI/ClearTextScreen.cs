/*
 * While enabled, shows the current note's text on its own with the note's overlay alignment. It
 * paints the note's letter background and page image in LetterColor and hides the page, overlay
 * and close buttons. OnEnable records the previous colors and which page buttons were active, and
 * ResetColors puts them back. ResetColors therefore needs an earlier OnEnable to have recorded
 * real values.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ClearTextScreen : MonoBehaviour
    {
        public ReadNoteScreen ReadNoteScreen;
        public Text          Text;
        public Color         LetterColor;

        private Color _previousLetterColor;
        private Color _previousImageColor;

        private bool _activeNextButton;
        private bool _activePreviousButton;

        private void OnEnable()
        {
            Text.text      = ReadNoteScreen.CurrentNoteText;
            Text.alignment = ReadNoteScreen.CurrentNoteOverlayAnchor;

            _previousLetterColor = ReadNoteScreen.LetterBackground.color;
            _previousImageColor  = ReadNoteScreen.PageImage.GetComponent<Image>().color;

            ReadNoteScreen.LetterBackground.color = LetterColor;
            ReadNoteScreen.PageImage.GetComponent<Image>().color   = LetterColor;

            // activeInHierarchy is recorded so that ResetColors returns each page button to its
            // earlier state instead of always showing it.
            _activeNextButton = ReadNoteScreen.NextPageButton.gameObject.activeInHierarchy;
            _activePreviousButton = ReadNoteScreen.PreviousPageButton.gameObject.activeInHierarchy;

            ReadNoteScreen.NextPageButton.gameObject.SetActive(false);
            ReadNoteScreen.PreviousPageButton.gameObject.SetActive(false);

            ReadNoteScreen.ClearTextOverlayButton.gameObject.SetActive(false);

            ReadNoteScreen.CloseButton.gameObject.SetActive(false);
        }

        public void ResetColors()
        {
            ReadNoteScreen.LetterBackground.color = _previousLetterColor;
            ReadNoteScreen.PageImage.GetComponent<Image>().color = _previousImageColor;

            ReadNoteScreen.NextPageButton.gameObject.SetActive(_activeNextButton);
            ReadNoteScreen.PreviousPageButton.gameObject.SetActive(_activePreviousButton);

            // The overlay and close buttons are turned back on in every case, whatever their state
            // was before.
            ReadNoteScreen.ClearTextOverlayButton.gameObject.SetActive(true);

            ReadNoteScreen.CloseButton.gameObject.SetActive(true);
        }
    }
}
