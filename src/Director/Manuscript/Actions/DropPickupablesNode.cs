/*
 * On entry, calls DropAllPickupables on the single PlayerCamera instance. The node has no settings
 * of its own, only a draw size 65 narrower and 25 taller than the base.
 */
using UnityEngine;
using Characters.Player;

namespace Director.Manuscript.Actions
{
    public class DropPickupablesNode : ManuscriptAction
    {
        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize + Vector2.left * 65 + Vector2.up * 25; }
        }

        public override string Identifier
        {
	        get { return "Player/Drop Pickupables"; }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
	        base.EnterNode(manuscriptHandler, currentManuscript);

            PlayerCamera.Instance.DropAllPickupables();
        }
    }
}
