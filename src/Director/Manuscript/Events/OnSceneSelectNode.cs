/*
 * A named event node that the handler starts when a triggered event, or the node part of a
 * "Chapter/Name" start path, equals its EventName. It logs before handing control on and is drawn
 * taller than the base node.
 */
namespace Director.Manuscript.Events
{
	using JetBrains.Annotations;
	using UnityEngine;

	public class OnSceneSelectNode:ManuscriptEvent
	{
		public string eventName = "NewScene";
		public bool AddShortCut = false;

		public override Vector2 NodeDrawSize
		{
			// Adds 26 units of height, so the 200x60 base becomes 200x86.
			get { return base.NodeDrawSize + Vector2.up*26; }
		}

		public override string Identifier
		{
			get { return "OnSceneSelect"; }
		}

		public override string EventName
		{
			get { return eventName; }
			set { eventName = value; }
		}

		public override string DisplayName
		{
			get { return EventName; }
		}

		public override void Process(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
		{
			Debug.Log("OnNewScene: " + DisplayName);
			base.Process(manuscriptHandler, currentManuscript);
		}

	}
}
