/*
 * Branches on flags. ActiveOutput picks True (0) when every listed flag that has a name matches
 * its expected Set value in Manuscriptor. It picks False (1) at the first mismatch, and an empty
 * list gives True.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Director.Manuscript.Actions
{
    public class MatchFlagsNode : ManuscriptAction
    {
        public List<SetFlagInfo> CheckFlagNodes = new List<SetFlagInfo>();

        public override Vector2 NodeDrawSize
        {
	        // Height grows by 20 per listed flag plus 25. With three flags, the node is 85 taller
	        // and 40 narrower than the base.
	        get { return base.NodeDrawSize + Vector2.up * 20 + Vector2.up * (5 + CheckFlagNodes.Count * 20) - Vector2.right * 40; }
        }

        public override string Identifier
        {
            get { return "Manuscript/Match Flags"; }
        }

        public override int ActiveOutput
        {
	        get
	        {
		        foreach(SetFlagInfo nodes in CheckFlagNodes)
		        {
			        if (nodes.Flag.Length == 0)
				        continue;

			        if (Manuscriptor.GetFlag(nodes.Flag) != nodes.Set)
			        {
				        return 1;
			        }
		        }
		        return 0;
	        }
        }

        public override string[] OutputNames
        {
            get { return new string[] { "True", "False" }; }
        }
    }
}
