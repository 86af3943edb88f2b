/*
 * Lets a branch run only the first time. Process reads Flag from Manuscriptor and then sets it to
 * true. ActiveOutput is First (0) while the flag was still unset, and Blocked (1) on every later
 * pass as long as the flag stays true.
 */
using UnityEngine;

namespace Director.Manuscript.Actions
{
    public class RunOnce : ManuscriptAction
    {
        public string Flag;

        private bool _wasSet;

        public  float RemainingTime
        {
	        get; private set;
        }

        public override void OnLoad()
        {
	        base.OnLoad();
        }

        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize + Vector2.left * 65 + Vector2.up * 25; }
        }

        public override int ActiveOutput
        {
	        get { return _wasSet ? 1 : 0; }
        }

        public override string[] OutputNames
        {
            get { return new string[] { "First", "Blocked" }; }
        }

        public override string Identifier
        {
            get { return "Manuscript/Run Once"; }
        }

        public override void Process(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            // The read must come before SetFlag, or even the first pass would see true and take
            // Blocked.
            _wasSet = Manuscriptor.GetFlag(Flag);

            Manuscriptor.SetFlag(Flag, true);

            Debug.LogFormat("Flag {0}: {1}", Flag, _wasSet);

	        base.Process(manuscriptHandler, currentManuscript);
        }

    }
}
