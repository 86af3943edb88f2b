using System;
using UnityEngine;

using Sound;
using UI;
using Sirenix.OdinInspector;

namespace Director.Manuscript.Actions
{
    /// <summary>
    /// Actions specific for playign dialog from a Hero and other character.
    /// </summary>
    public class ShowDialogNode : ManuscriptAction
    {
        /// <summary>
        /// Speaker id.
        /// </summary>
        public DialogSpeaker Speaker;

        /// <summary>
        /// Text of the dialog and the filepath of the data to play the actual sound.
        /// </summary>
        public Story.StoryLine Text;

        /// <summary>
        /// Volume
        /// </summary>
        [Range(0f, 1f)]
        public float Volume = 1f;

        /// <summary>
        /// Time notde waits until the next node is processed. fake wait
        /// </summary>
        public float Delay = 2f;

        /// <summary>
        /// Flag indicating whether this line of dialog has already been played.
        /// </summary>
        private bool _hasPlayed;

        /// <summary>
        /// Flag indicating whether we are waiting for a fade to complete before displaying our subtitles.
        /// </summary>
        private bool _waitForFade;

        /// <summary>
        /// Flag indicating if we are interrupting a dialog line that has already been played.
        /// </summary>
        private bool _isInterruptingSelf;

        /// <summary>
        /// When set, the node takes output 1 and stops updating; this applies to puzzle-box lines
        /// while no note is being read.
        /// </summary>
        private bool _isCancelling;

        private UI.GUIWindowHandler _guiWindow;

        public float RemainingTime
        {
            get; private set;
        }

        public override Vector2 NodeDrawSize
        {
            get
            {
                return base.NodeDrawSize + (Vector2.up * 104f) + (Vector2.right * 30f);
            }
        }

        public override string Identifier
        {
            get
            {
                return "Story/Show Dialog";
            }
        }

        public override int ActiveOutput
        {
            get
            {
                return _isCancelling ? 1 : 0;
            }
        }

		/// <summary>
		/// The steps run in order: play once, wait for any volume fade to finish, then count down
		/// Delay. The subtitle shows only after the fade.
		/// </summary>
		public override void Process(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            if (!_isCancelling)
            {
                if (!_hasPlayed)
                {
                    PlayDialogIfAble();
                }
                else if (_waitForFade)
                {
                    UpdateWaitForFade();
                }
                else
                {
                    UpdateRemainingTime(manuscriptHandler, currentManuscript);
                }

                // This check runs every frame. Closing the note during a puzzle-box line cancels
                // the audio and the subtitle and takes the cancel output.
                if (Speaker == DialogSpeaker.PuzzleBox && !_guiWindow.IsReadingNote())
                {
                    _isCancelling = true;
                    DialogManager.StopDialog(DialogSpeaker.PuzzleBox);
                    PuzzleBoxSubtitles.StopSubtitle();
                    base.Process(manuscriptHandler, currentManuscript);

                }
            }
        }

        /// <summary>
        /// Update check for fade out.
        /// </summary>
        private void UpdateWaitForFade()
        {
            if (!DialogManager.IsFadingVolume)
            {
                ShowSubtitles();
                _waitForFade = false;
            }
        }

        /// <summary>
        /// Send subtitles to subtitle ui.
        /// </summary>
        private void ShowSubtitles()
        {
            if (Speaker == DialogSpeaker.MarieRetrospec)
            {
                UI.RetrospectSubtitles.ShowSubtitle(Text.Text, Delay);
            }
            else if (Speaker == DialogSpeaker.PuzzleBox)
            {
                UI.PuzzleBoxSubtitles.ShowSubtitle(Text.Text, Delay);
            }
            else
            {
                UI.SubTitles.ShowSubtitle(Text.Text, Delay, Speaker);
            }
        }

        /// <summary>
        /// Update how much time is left.
        /// </summary>
        private void UpdateRemainingTime(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            // The countdown starts only after the subtitles are up, so time spent fading does not
            // count toward Delay.
            RemainingTime -= Time.deltaTime;
            if (RemainingTime <= 0f)
            {
                base.Process(manuscriptHandler, currentManuscript);
                RemainingTime = 0f;
            }
        }

        /// <summary>
        /// Play dialog line if we aren't waiting for a fade.
        /// </summary>
        private void PlayDialogIfAble()
        {
            // This is set before the call so that a failed or deferred play is never retried.
            _hasPlayed = true;

            // A false return means the dialog waits on a fade, and the subtitles are shown later
            // by UpdateWaitForFade.
            if (DialogManager.PlayDialog(Speaker, Text.LinePath, this, Volume))
            {
                ShowSubtitles();
                _waitForFade = false;
            }
            else
            {
                _waitForFade = true;
            }
        }

		/// <summary>
		/// Puzzle-box lines need an open note. Without one, the node cancels at once, before any of
		/// the state below is reset.
		/// </summary>
		public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
			base.EnterNode(manuscriptHandler, currentManuscript);
            if (Speaker == DialogSpeaker.PuzzleBox)
            {
                if (_guiWindow == null)
                {
                    // This assumes "/UI" exists and has a GUIWindowHandler. The result is cached
                    // for later entries.
                    _guiWindow = GameObject.Find("/UI").GetComponent<UI.GUIWindowHandler>();
                }
                if (!_guiWindow.IsReadingNote())
                {
                    _isCancelling = true;
                    base.Process(manuscriptHandler, currentManuscript);
                    return;
                }
            }

            // This records whether the same retrospective line is already playing, so
            // InterruptDialog does not end this node.
            _isInterruptingSelf = Speaker == DialogSpeaker.MarieRetrospec && DialogManager.IsPlayingMarieLine(Text.LinePath);
            _isCancelling = false;
            _hasPlayed = false;
            _waitForFade = false;
            RemainingTime = Delay;
        }

        /// <summary>
        /// Interrupt the dialog line if it is a repeat.
        /// </summary>
        public void InterruptDialog()
        {
            if (!_isInterruptingSelf)
            {
                DeactivateNode = true;
            }
        }
    }
}
