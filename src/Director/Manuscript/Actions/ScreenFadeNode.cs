/*
 * Fades the screen through the FadeControl on the top-level UI canvas's ScreenFade object.
 * EnterNode clears old state, starts the fade with FadeGoal, FadeTime and FadeColor, and arms a
 * first-Process flag. The first Process fires output 0 (Output) through ProcessWithoutDeactivate.
 * Later calls wait for IsDone, then fire output 1 (Wait) through base.Process.
 */
using UnityEngine;
using UI;
using Sirenix.OdinInspector;

namespace Director.Manuscript.Actions
{
    public class ScreenFadeNode : ManuscriptAction
    {
        public ScreenFader.FadeGoal FadeGoal;
        public float FadeTime = 1.0f;
        public Color FadeColor = Color.black;

        /// <summary>
        /// Null whenever the fade object or its component was missing on the latest entry.
        /// </summary>
        private FadeControl _fadeControl;

        private bool _firstProcess;
        private int _returnValue;

        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize + Vector2.up * 65 - Vector2.right * 30; }
        }

        public override string Identifier
        {
            get { return "Game/Screen Fade"; }
        }

        public override string[] OutputNames
        {
            get { return new string[] { "Output", "Wait" }; }
        }

        public override int ActiveOutput
        {
	        get { return _returnValue; }
        }

        public override void Process(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
	        if (_firstProcess)
	        {
		        _returnValue = 0;
		        _firstProcess = false;
		        // Returning here means the done check waits at least one more call, even for a
		        // fade that is already complete.
		        ProcessWithoutDeactivate(manuscriptHandler, currentManuscript);
		        return;
	        }

            // Finishes at once if the fade object or its component was not found on entry.
            if (!_fadeControl || _fadeControl.IsDone())
            {
                _returnValue = 1;
                base.Process(manuscriptHandler, currentManuscript);
            }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
	        base.EnterNode(manuscriptHandler, currentManuscript);

            GameObject go = GameObject.Find("/UI/Canvas/ScreenFade");

	        _firstProcess = true;
	        _returnValue = 0;
	        // Reset on every entry so that a control found on an earlier entry is never checked
	        // for this fade.
	        _fadeControl = null;

            if (go != null)
            {
                _fadeControl = go.GetComponent<FadeControl>();

                if (_fadeControl)
                {
                    _fadeControl.StartFade(FadeGoal, FadeTime, FadeColor);
                }
            }
        }
    }
}
