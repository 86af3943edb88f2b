/*
 * Asset holding one chapter's node graph: its nodes, the links between them and the editor's pan
 * offset.
 */
namespace Director.Manuscript
{
	using System.Collections.Generic;
	using JetBrains.Annotations;
	using UnityEngine;

	public class ManuscriptData : ScriptableObject
	{
		public List<ManuscriptNode> Nodes = new List<ManuscriptNode>();
		public List<ManuscriptNodeConnection> NodeConnections = new List<ManuscriptNodeConnection>();
		public Vector2 EditorPanOffset = Vector2.zero;

		public string StartNodeName
		{
			get
			{
				// Takes the first node whose Identifier is "Start". With none, the result is
				// empty, so a default path becomes "Chapter/".
				var p = Nodes.Find(p2 => p2.Identifier == "Start");
				return p == null ? string.Empty : p.DisplayName;
			}
		}

		public void CallManuscriptEvent(string eventName)
		{
		}
	}
}
