/*
 * Picks one of NumberOfConnections outputs at random each time the node is processed, and can be
 * told never to pick the same output twice in a row. Output names are generated as "1:", "2:" and
 * so on. Process draws a new index before calling base.Process.
 */
using UnityEngine;
using System.Linq;
using Sirenix.OdinInspector;

namespace Director.Manuscript.Actions
{
    public class RandomNode : ManuscriptAction
    {
        [Range(1, 10)]
        public int NumberOfConnections = 1;

        public bool PreventTwoInARow;

        /// <summary>
        /// Holds -1 until the first draw, so the first pass with PreventTwoInARow accepts any
        /// index.
        /// </summary>
        int _activeOutput = -1;

        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize + Vector2.up * 12 + Vector2.up * NumberOfConnections * 18; }
        }

        public override string Identifier
        {
            get { return "Manuscript/Random"; }
        }

        public override int ActiveOutput
        {
	        get { return System.Math.Min(OutputNames.Length, _activeOutput); }
        }

        public override string[] OutputNames
        {
            get { return Enumerable.Range(1, NumberOfConnections).Select(p => p + ":").ToArray(); }
        }

        public override void Process(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            var lastActiveOutput = _activeOutput;
            var numNodes = OutputNames.Length;

            // With a single output, the loop could never find a different index, so this guard
            // falls back to one draw. Example: with three outputs and a last index of 2, it keeps
            // drawing until 0 or 1 comes up.
            if (numNodes > 1 && PreventTwoInARow)
	        {
                while (_activeOutput == lastActiveOutput)
                {
                    UpdateOutputNode();
                }
	        }
            else
            {
                UpdateOutputNode();
            }
            
            base.Process(manuscriptHandler, currentManuscript);
        }

        private void UpdateOutputNode()
        {
            // The integer form of Range excludes the maximum, so it gives 0 to NumberOfConnections
            // - 1.
            _activeOutput = UnityEngine.Random.Range(0, NumberOfConnections);
        }
    }
}
