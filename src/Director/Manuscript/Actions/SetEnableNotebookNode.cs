/*
 * On entry, sets the player camera's DisableNotebook to the opposite of Enable. When disabling, it
 * also calls CloseAllWindows on GUIWindowHandler.Instance.
 */
using UnityEngine;
using Characters.Player;
using UI;

namespace Director.Manuscript.Actions
{
    public class SetEnableNotebookNode : ManuscriptAction
    {
        public bool Enable;

        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize - Vector2.right * 65 + Vector2.up * 10; }
        }

        public override string Identifier
        {
            get { return "Game/Set Enable Notebook"; }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
	        base.EnterNode(manuscriptHandler, currentManuscript);

            PlayerCamera.Instance.DisableNotebook = !Enable;

            // Enabling leaves the windows as they are; only disabling closes them.
            if (!Enable)
            {
                GUIWindowHandler.Instance.CloseAllWindows();
            }
        }
    }
}
