/*
 * On entry, runs a named manuscript event through Manuscriptor. When EventName is the literal
 * "<Override>", OverrideName is run instead.
 */
using UnityEngine;

namespace Director.Manuscript.Actions
{
    public class RunEventNode : ManuscriptAction 
	{
		public string EventName;
		public string OverrideName;

	    public override string Identifier
	    {
		    get { return "Manuscript/Run Event"; }
	    }

		public override Vector2 NodeDrawSize
		{
			// Adds 20 more height only in override mode, so the node is 30 taller instead of 10.
			get { return base.NodeDrawSize + Vector2.up * 10 - Vector2.right * 60 + Vector2.up * 20 * (IsOverriden?1:0); }
		}

	    public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
		{
			string nameToPlay = IsOverriden ? OverrideName : EventName;

			base.EnterNode(manuscriptHandler, currentManuscript);

			Manuscriptor.RunEvent(nameToPlay);
		}

		public bool IsOverriden
		{
			get { return string.Equals(EventName,"<Override>"); }
		}
	}
}
