/*
 * On entry, shows or hides the credits window by setting the active state of the CreditsWindow
 * held by the GUIWindowHandler on the root UI object.
 */
using System;
using UnityEngine;


using Sirenix.OdinInspector;
using UI;

namespace Director.Manuscript.Actions
{
    /// <summary>
    /// Action for showing or hiding the credits window.
    /// </summary>
    public class ShowCreditsNode : ManuscriptAction
    {
        /// <summary>
        /// True activates the window and false deactivates it.
        /// </summary>
        public bool Show;

        public override string Identifier
        {
            get
            {
                return "Game/Show Credits";
            }
        }

        public override Vector2 NodeDrawSize
        {
            get
            {
                return base.NodeDrawSize + (Vector2.up * 10.0f) - (Vector2.right * 40.0f);
            }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            base.EnterNode(manuscriptHandler, currentManuscript);

            // The leading slash limits the search to a root object named UI.
            var ui = GameObject.Find("/UI");

            var guiWindowHandler = ui.GetComponent<GUIWindowHandler>();
            guiWindowHandler.CreditsWindow.gameObject.SetActive(Show);
        }
    }
}
