/*
 * On entry, turns the flashlight on or off through the static FlashLight helper, passing Enabled
 * and a fixed false as the second argument.
 */
using UnityEngine;

using Characters.Player;

namespace Director.Manuscript.Actions
{
    public class EnableFlashlight : ManuscriptAction
    {
        public bool Enabled;

        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize + Vector2.left * 30 + Vector2.up * 77; }
        }

        public override string Identifier
        {
            // The identifier files this node under a "<Deprecated>" group.
            get { return "<Deprecated>/Enable Flashlight"; }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
	        base.EnterNode(manuscriptHandler, currentManuscript);

            FlashLight.SetFlashLightEnabled(Enabled, false);
        }
    }
}
