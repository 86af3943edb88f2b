/*
 * The chapter's entry node. It matches the event "Start" and "Chapter/Start" paths, keeps a fixed
 * name, and logs before passing control on.
 */
namespace Director.Manuscript.Events
{
	using JetBrains.Annotations;
	using UnityEngine;

	public class StartManuscriptNode : ManuscriptEvent
	{
		public override Vector2 NodeDrawSize
		{
			// With the 200x60 base this yields 120x48.
			get { return base.NodeDrawSize - Vector2.right*80 - Vector2.up*12; }
		}

		public override string Identifier
		{
			get { return "Start"; }
		}

		public override string EventName
		{
			get { return "Start"; }
			// Assignments are ignored, so the name stays "Start".
			set { }
		}

		public override void Process(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
		{
			Debug.Log("StartManuscript");
			base.Process(manuscriptHandler, currentManuscript);
		}
	}
}
