/*
 * On entry, pauses player input by calling PauseInputFor with Seconds on the PlayerMovement
 * component of the top-level Player object.
 */
using UnityEngine;
using Characters.Player;

namespace Director.Manuscript.Actions
{
    public class PauseInputNode : ManuscriptAction
    {
        /// <summary>
        /// Passed unchanged to PauseInputFor. The field has no default, so it is zero unless set.
        /// </summary>
        public float Seconds;

        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize + Vector2.up * 10; }
        }

        public override string Identifier
        {
            get { return "Player/Pause Input"; }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
	        base.EnterNode(manuscriptHandler, currentManuscript);

            GameObject player = GameObject.Find("/Player");

            // A missing Player object or PlayerMovement component makes the node do nothing
            // instead of throwing.
            if (player != null)
            {
                PlayerMovement movement = player.GetComponent<PlayerMovement>();

                if (movement != null)
                {
                    movement.PauseInputFor(Seconds);
                }
            }
        }
    }
}
