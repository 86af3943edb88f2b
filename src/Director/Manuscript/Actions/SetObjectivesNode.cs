using UnityEngine;


using Director.Journal;
using Director.Achievements;
using Sirenix.OdinInspector;
using UI;

namespace Director.Manuscript.Actions
{
    /// <summary>
    /// Actions specific for setting the current objective to display on the hud.
    /// </summary>
    public class SetObjectivesNode : ManuscriptAction
    {
        /// <summary>
        /// New Objective
        /// </summary>
        public Story.StoryLine Objective;

        /// <summary>
        /// Area name of Objective
        /// </summary>
        public Story.StoryLine Area;

        /// <summary>
        /// If true, the objective and the area is completed ( this is just text)
        /// </summary>
        public bool IsComplete;

        /// <summary>
        /// If true, the previous objectives are cleaned.
        /// </summary>
        public bool CleanPrevious;

        public override Vector2 NodeDrawSize
        {
            get
            {
                return base.NodeDrawSize + (Vector2.right * 20f) + (Vector2.up * 70f);
            }
        }

        public override string Identifier
        {
            get
            {
                return "Game/Set Objective";
            }
        }

        /// <summary>
        /// The objective is pushed once on entering the node. If "/UI" or its GUIWindowHandler is
        /// missing, nothing is shown and no error is logged.
        /// </summary>
        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            base.EnterNode(manuscriptHandler, currentManuscript);

            // The leading slash limits Find to a root-level object named UI.
            GameObject ui = GameObject.Find("/UI");

            if (ui != null)
            {
                GUIWindowHandler guiWindowHandler = ui.GetComponent<GUIWindowHandler>();

                if (guiWindowHandler)
                    guiWindowHandler.ObjectivesScreen.SetNewObjective(Objective, Area, IsComplete, CleanPrevious);
            }
        }
    }
}
