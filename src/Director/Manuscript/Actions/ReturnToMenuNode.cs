/*
 * On entry, calls QuitGame on the GUIWindowHandler of the top-level UI object.
 */
using UnityEngine;
using UI;

namespace Director.Manuscript.Actions
{
    public class ReturnToMenuNode : ManuscriptAction
    {
        public override string Identifier
        {
            get { return "Game/Return To Menu"; }
        }

        public override Vector2 NodeDrawSize
        {
	        // Base size plus 10 taller and 40 narrower.
	        get { return base.NodeDrawSize + Vector2.up * 10 - Vector2.right * 40; }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
	        base.EnterNode(manuscriptHandler, currentManuscript);

            GameObject gui = GameObject.Find("/UI");
            var window = gui.GetComponent<GUIWindowHandler>();
            
            window.QuitGame();
        }
    }
}
