/*
 * On enable, sets the Text to VersionLine's text used as a format string with GameVersion.Version
 * as {0}; with no line assigned, the text is left as it is.
 */
using Build;
using Director.Story;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ShowVersionText : MonoBehaviour
    {
        public StoryLine VersionLine;

        public void OnEnable()
        {
            if (VersionLine != null)
            {
                Text infoText = GetComponent<Text>();
                infoText.text = string.Format(VersionLine.Text, GameVersion.Version);
            }
        }
    }
}
