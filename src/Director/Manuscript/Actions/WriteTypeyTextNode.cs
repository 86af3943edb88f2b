/*
 * Writes a story line to the Typey conversation screen and waits for the writing to end. EnterNode
 * starts WriteText on the screen found under the root UI object. The first Process call reports
 * output 0 (Output) through ProcessWithoutDeactivate. A later call reports output 1 (Wait) and
 * calls base.Process once the screen is null or its IsWriting is false.
 */
using UnityEngine;

using UI;
using Sirenix.OdinInspector;
namespace Director.Manuscript.Actions
{
    /// <summary>
    /// Actions specific for TYPEY.
    /// </summary>
    public class WriteTypeyTextNode : ManuscriptAction
	{
		public Story.StoryLine Text;

		public bool CleanPrevious;

		/// <summary>
		/// Passed to WriteText. Inside this class, Time names this field rather than
		/// UnityEngine.Time.
		/// </summary>
		public float Time;

		/// <summary>
		/// Not cleared on entry, so if the UI lookup fails it keeps the screen from an earlier
		/// entry.
		/// </summary>
		private TypeyConversationScreen _typeyConversationScreen;

		private bool _firstProcess;

		private int _returnValue;

		public override Vector2 NodeDrawSize
		{
			get
			{
				return base.NodeDrawSize + (Vector2.up * 70f) + (Vector2.right * 40);
			}
		}

		public override string Identifier
		{
			get
			{
				return "Story/Typey Text";
			}
		}

		public override string[] OutputNames
		{
			get
			{
				return new string[] { "Output", "Wait" };
			}
		}

		public override int ActiveOutput
		{
			get
			{
				return _returnValue;
			}
		}

		public override void Process( ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
		{
			if( _firstProcess )
			{
				_returnValue = 0;
				_firstProcess = false;

				ProcessWithoutDeactivate( manuscriptHandler, currentManuscript );
			}
			else if( _typeyConversationScreen == null || !_typeyConversationScreen.IsWriting )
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
			GameObject ui = GameObject.Find( "/UI" );

			if( ui != null )
			{
				GUIWindowHandler guiWindowHandler = ui.GetComponent<GUIWindowHandler>();

				if( guiWindowHandler )
				{
					_typeyConversationScreen = guiWindowHandler.TypeyConversationScreen;
					_typeyConversationScreen.WriteText(Text, CleanPrevious, Time);
				}
			}
		}
	}
}
