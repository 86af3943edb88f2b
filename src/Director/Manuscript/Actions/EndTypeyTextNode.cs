/*
 * On entry, calls EndConversation on the TypeyConversationScreen of the window handler attached to
 * the root UI object.
 */
using UnityEngine;
using UI;

namespace Director.Manuscript.Actions
{
    public class EndTypeyTextNode : ManuscriptAction
    {
        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize - Vector2.right * 65 + Vector2.up * 10; }
        }

        public override string Identifier
        {
            get { return "Story/End Typey Text"; }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
	        base.EnterNode(manuscriptHandler, currentManuscript);

            // The leading slash limits Find to a top-level object named UI. If that object or its
            // GUIWindowHandler is absent, the node does nothing.
            GameObject gui = GameObject.Find("/UI");

            if (gui != null)
            {
                GUIWindowHandler window = gui.GetComponent<GUIWindowHandler>();

                if (window)
                {
                    window.TypeyConversationScreen.EndConversation();
                }
            }
        }
    }
}
