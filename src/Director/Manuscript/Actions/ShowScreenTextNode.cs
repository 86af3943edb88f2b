/*
 * On entry, passes a story line's text to ScreenText.ShowText with the node's offset, duration and
 * anchor, plus an empty final argument.
 */
using UnityEngine;

using UI;

namespace Director.Manuscript.Actions
{
    public class ShowScreenTextNode : ManuscriptAction
    {
        public Story.StoryLine Text;

        /// <summary>
        /// Inside this class, Time names this field and hides UnityEngine.Time.
        /// </summary>
        public float Time;

        public Vector2 Offset;

        /// <summary>
        /// Set to UpperCenter when the node is created.
        /// </summary>
        public TextAnchor Anchor = TextAnchor.UpperCenter;

        public override Vector2 NodeDrawSize
        {
            get
            {
                return base.NodeDrawSize + Vector2.up * 110f + Vector2.right * 20f;
            }
        }

        public override string Identifier
        {
            get
            {
                return "Story/Show Screen Text";
            }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            base.EnterNode(manuscriptHandler, currentManuscript);

            ScreenText.ShowText(Text.Text, Offset, Time, Anchor, string.Empty);
        }
    }
}
