using System;
using UnityEngine;

using Sound;
using UI;
using Game.Dialog;
using Sirenix.OdinInspector;

namespace Director.Manuscript.Actions
{
    /// <summary>
    /// Actions for showing the ui options for dialog.
    /// </summary>
    public class ShowOptionsDialogNode : ManuscriptAction
    {
        /// <summary>
        /// Game dialog to let lindsay respond.
        /// </summary>
        [NonSerialized]
        private DialogInput _dialogInput;

        /// <summary>
        /// The default line that is said before each new dialog.
        /// </summary>
        public DefaultConversationOption DefaultConversation;

        /// <summary>
        /// Text for line 1 option
        /// </summary>
        public Story.StoryLine Line1;

        /// <summary>
        /// Text for line 2 option
        /// </summary>
        public Story.StoryLine Line2;

        /// <summary>
        /// Text for line 3 option
        /// </summary>
        public Story.StoryLine Line3;

        /// <summary>
        /// Text for line 4 option
        /// </summary>
        public Story.StoryLine Line4;

        /// <summary>
        /// Text for line 5 option
        /// </summary>
        public Story.StoryLine Line5;

        /// <summary>
        /// Text for line 6 option
        /// </summary>
        public Story.StoryLine Line6;
        
        /// <summary>
        /// Return value indiciting which value has been selected. These correspond to the orientation of the dialog from the MiniMap
        /// </summary>
        [NonSerialized]
        private int _returnValue;

        public override Vector2 NodeDrawSize
        {
            get
            {
                return base.NodeDrawSize + (Vector2.right * 30f) + (Vector2.up * 226f);
            }
        }

        public override int ActiveOutput
        {
            get
            {
                return _returnValue;
            }
        }

        public override string[] OutputNames
        {
            get
            {
                // The order has to match the indices returned by DialogInput.CheckClose.
                return new string[] {"Top Right", "Right", "Bottom Right", "Top Left", "Left", "Bottom Left"};
            }
        }

        public override string Identifier
        {
            get
            {
                return "Story/Show Dialog Options";
            }
        }

        /// <summary>
        /// This polls every frame until CheckClose returns something other than -1, and that value
        /// becomes the output index (0 to 5). If no DialogInput was found, the node moves on
        /// straight away through output 0.
        /// </summary>
        public override void Process(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            if (_dialogInput)
            {
                int result = _dialogInput.CheckClose();

                if (result != -1)
                {
                    _returnValue = result;
                    base.Process(manuscriptHandler, currentManuscript);
                }
            }
            else
            {
                base.Process(manuscriptHandler, currentManuscript);
            }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            base.EnterNode(manuscriptHandler, currentManuscript);
            
            GameObject ui = GameObject.Find("/UI");

            if (ui != null)
            {
                GUIWindowHandler guiWindowHandler = ui.GetComponent<GUIWindowHandler>();

                if (guiWindowHandler)
                {
                    // The options window is shown before the search, because
                    // GetComponentInChildren skips inactive children by default.
                    guiWindowHandler.ShowDialogOptions();
                    _dialogInput = guiWindowHandler.gameObject.GetComponentInChildren<DialogInput>();
                    // This throws if no DialogInput child exists. All six lines are read, so none
                    // of the StoryLine fields may be null.
                    _dialogInput.SetDialogOption(Line1.Text, Line2.Text, Line3.Text, Line4.Text, Line5.Text, Line6.Text, DefaultConversation);
                }
            }
        }
    }
}
