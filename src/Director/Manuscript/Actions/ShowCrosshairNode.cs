/*
 * On entry, writes the node's Hide flag into the static PlayerCrosshair.HideCrosshair. The setting
 * stays in force after the node until something assigns it again.
 */
using UnityEngine;

using Sirenix.OdinInspector;
using Characters.Player;

namespace Director.Manuscript.Actions
{
    public class ShowCrosshairNode : ManuscriptAction
    {
        /// <summary>
        /// Copied as it is into PlayerCrosshair.HideCrosshair.
        /// </summary>
        public bool Hide;

        public override string Identifier
        {
            get
            {
                return "Game/Show Crosshair";
            }
        }

        public override Vector2 NodeDrawSize
        {
            get
            {
                return base.NodeDrawSize + (Vector2.up * 10f) - (Vector2.right * 40f);
            }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            base.EnterNode(manuscriptHandler, currentManuscript);

            PlayerCrosshair.HideCrosshair = Hide;
        }
    }
}
