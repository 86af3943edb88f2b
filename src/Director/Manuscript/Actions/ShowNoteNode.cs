namespace Director.Manuscript.Actions
{
    using System;
    using UnityEngine;
    using Fabric;
    using Journal;
    using Achievements;
    using Result = Fabric.Result;
    using Sirenix.OdinInspector;
	using UI;

    /// <summary>
    /// Action for showing a note on screen.
    /// </summary>
    public class ShowNoteNode : ManuscriptAction
    {
        /// <summary>
        /// Data for the Note to show
        /// </summary>
		public NoteData NoteData;

		/// <summary>
		/// Event To Trigger when closing
		/// </summary>
		public string EventOnClose;

        public bool ShowAddedText = true;

		public override Vector2 NodeDrawSize
		{
			get
			{
                return base.NodeDrawSize + (Vector2.up * 150f) + (Vector2.right * 60f);
			}
		}

		public override string Identifier
		{
			get
			{
				return "Story/Show Note";
			}
		}

		/// <summary>
		/// The note opens on entry and the node does not wait for it to close. EventOnClose is
		/// passed along for the UI to raise.
		/// </summary>
		public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
		{
			base.EnterNode(manuscriptHandler, currentManuscript);

			GameObject ui = GameObject.Find( "/UI" );

			if( ui != null )
			{
				GUIWindowHandler guiWindowHandler = ui.GetComponent<GUIWindowHandler>();

				if( guiWindowHandler )
					guiWindowHandler.ShowNote( NoteData, EventOnClose, ShowAddedText, false );
			}
		}
	}
}
