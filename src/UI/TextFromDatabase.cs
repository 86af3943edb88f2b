/*
 * Each time it is enabled, copies TextLine's text into the required Text component, so TextLine
 * must be assigned.
 */
using Director.Story;
using Sound;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(Text))]
    public class TextFromDatabase : MonoBehaviour
    {
        public StoryLine TextLine;

        private void OnEnable()
        {
            var text = GetComponent<Text>();
            text.text = TextLine.Text;
        }
    }
}
