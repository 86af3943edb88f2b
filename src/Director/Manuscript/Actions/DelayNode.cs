/*
 * Holds the manuscript at this node for Delay seconds. EnterNode loads the countdown, and each
 * Process call subtracts the frame's delta time until the countdown reaches zero.
 */
using UnityEngine;

namespace Director.Manuscript.Actions
{
    public class DelayNode : ManuscriptAction
    {
        public float Delay = 2;
        public float RemainingTime
        {
	        get; private set;
        }

        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize - Vector2.right * 65 + Vector2.up * 10; }
        }

        public override string Identifier
        {
            get { return "Manuscript/Delay"; }
        }

        public override void Process(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            RemainingTime -= Time.deltaTime;

            // Example: Delay 2 at a steady 60 frames per second takes about 120 Process calls
            // before base.Process runs. A Delay of zero or less reaches base.Process on the first
            // call.
            if (RemainingTime <= 0)
            {
                base.Process(manuscriptHandler, currentManuscript);
                RemainingTime = 0;
            }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
	        base.EnterNode(manuscriptHandler, currentManuscript);

            // Set up the timer
            RemainingTime = Delay;
        }
    }
}
