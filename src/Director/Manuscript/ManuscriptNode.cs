/*
 * Base asset for graph nodes. The handler enters a node, which clears its done flag, and then
 * calls Process each Update. The first Process call marks the node done and asks the handler to
 * run every node linked from its active output. The handler drops done nodes after each pass.
 * Nodes also carry an editor position and draw size.
 */
using System;
using Game;
using UnityEngine;

namespace Director.Manuscript
{
	public abstract class ManuscriptNode : ScriptableObject
	{
		public Vector2 Position;
		public abstract string Identifier { get; }
		public abstract string Type { get; }

		public virtual Vector2 NodeDrawSize
		{
			get { return new Vector2(200, 60); }
		}

		public bool DeactivateNode { get; protected set; }

		public virtual string[] OutputNames
		{
			get { return new[] {"Output"}; }
		}

		public virtual string DisplayName
		{
			get { return Identifier; }
		}

		public virtual int ActiveOutput
		{
			get { return 0; }
		}


		public virtual void Process(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
		{
			// A finished node stays inert until EnterNode runs it again.
			if (DeactivateNode)
				return;

			DeactivateNode = true;
			ProcessWithoutDeactivate(manuscriptHandler, currentManuscript);
		}

		public void ProcessWithoutDeactivate(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
		{
			// Selects links whose Input is this node and whose slot equals ActiveOutput, which is
			// 0 unless overridden.
			var nodeConnections = currentManuscript.NodeConnections.FindAll(p => p.Input == this && p.OutputConnection == ActiveOutput);
			foreach (var nodeConnection in nodeConnections)
			{
				manuscriptHandler.RunNode(nodeConnection.Output);
			}
		}

		public virtual void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
		{
			DeactivateNode = false;
		}
		
		public virtual void OnLoad()
		{
		}
	}
}
