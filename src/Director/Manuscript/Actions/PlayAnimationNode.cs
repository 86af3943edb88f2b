/*
 * Plays AnimationName on the object at ObjectPath, using its legacy Animation component if present
 * and otherwise its Animator. EnterNode starts playback and arms a first-Process flag. The first
 * Process then fires output 0 (Output) through ProcessWithoutDeactivate. Later calls wait until
 * the Animation stops playing, then fire output 1 (Wait) through base.Process.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace Director.Manuscript.Actions
{
    public class PlayAnimationNode : ManuscriptAction
    {
        public string ObjectPath = string.Empty;
        public string AnimationName = string.Empty;

        /// <summary>
        /// Output index read by ActiveOutput: 0 for the first Process after entry, and 1 once
        /// playback has ended.
        /// </summary>
        private int _returnValue;
        private bool _firstProcess = false;
        private Animation _animation = null;
        private Animator _animator = null;

        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize + Vector2.up * 55; }
        }

        public override string Identifier
        {
            get { return "Game/Play Animation"; }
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
	        // Returning right after ProcessWithoutDeactivate puts at least one more Process call
	        // between the Output and Wait outputs.
	        if (_firstProcess)
	        {
		        _returnValue = 0;
		        _firstProcess = false;

		        ProcessWithoutDeactivate(manuscriptHandler, currentManuscript);
		        return;
	        }

            // Only the legacy Animation's playing state is tracked, so with an Animator target
            // this finishes on the second Process call.
            if (_animation == null || !_animation.isPlaying)
            {
                _returnValue = 1;
                base.Process(manuscriptHandler, currentManuscript);
            }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
	        base.EnterNode(manuscriptHandler, currentManuscript);

	        _firstProcess = true;
	        _returnValue = 0;

            GameObject go = GameObject.Find(ObjectPath);

            if (go)
            {
                _animation = go.GetComponent<Animation>();

                if (_animation != null)
                {
                    // The named clip becomes the default clip, so the parameterless Play() starts
                    // it.
                    _animation.clip = _animation.GetClip(AnimationName);
                    _animation.Play();
                }
                else
                {
                    _animator = go.GetComponent<Animator>();

                    if (_animator != null)
                    {
                        _animator.Play(AnimationName);
                    }
                    else
                    {
                        Debug.Log("Could not find animation or animator component on: " + ObjectPath, this);
                    }
                }
            }
            else
            {
                Debug.Log("Could not find animation object: " + ObjectPath, this);
            }
        }
    }
}
