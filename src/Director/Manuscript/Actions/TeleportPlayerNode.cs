/*
 * Moves the player to a named destination after a short delay. EnterNode records the entry time,
 * and each Process call does nothing until more than 0.2 seconds have passed. It then sends a
 * Teleport message with the destination's Transform to the root Player object and calls
 * base.Process.
 */
using UnityEngine;

using Sirenix.OdinInspector;
using Characters.Player;
using Characters.Player.MovementState;

namespace Director.Manuscript.Actions
{
    public class TeleportPlayerNode : ManuscriptAction
    {
        public string DesitnationName;

        /// <summary>
        /// Time.time at entry, used as the start of the 0.2 second wait.
        /// </summary>
        private float _firstTime;

        public override Vector2 NodeDrawSize
        {
            get
            {
                return base.NodeDrawSize + Vector2.up * 10f;
            }
        }

        public override string[] OutputNames
        {
            get
            {
                return new string[] { "Wait" };
            }
        }

        public override string Identifier
        {
            get
            {
                return "Player/Teleport Player";
            }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            _firstTime = Time.time;
            base.EnterNode(manuscriptHandler, currentManuscript);
        }

        public override void Process(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            if (Time.time - _firstTime > .2f)
            {
                GameObject player = GameObject.Find("/Player");
                GameObject dest = GameObject.Find(DesitnationName);

                // If either object is missing, no message is sent, but base.Process still runs, so
                // the graph continues without a teleport.
                if (player && dest)
                {
                    player.SendMessage("Teleport", dest.transform);
                }

                base.Process(manuscriptHandler, currentManuscript);
            }
        }
    }
}
