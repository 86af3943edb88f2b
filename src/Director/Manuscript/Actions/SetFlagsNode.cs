/*
 * On entry, writes each named flag in SetFlagNodes to Manuscriptor with its Set value, skipping
 * entries with an empty Flag. SetFlagInfo is also the entry type that MatchFlagsNode reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

namespace Director.Manuscript.Actions
{
    [Serializable]
    public class SetFlagInfo
    {
        public string Flag = string.Empty;
        public bool Set = true;
    }

    public class SetFlagsNode : ManuscriptAction
    {
        public List<SetFlagInfo> SetFlagNodes = new List<SetFlagInfo>(); 

        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize + Vector2.up * (5 + SetFlagNodes.Count * 20) - Vector2.right * 40; }
        }

        public override string Identifier
        {
            get { return "Manuscript/Set Flags"; }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
	        base.EnterNode(manuscriptHandler, currentManuscript);

            // Entries apply in list order, so a flag listed twice ends with its last value. For
            // example, A=true followed by A=false leaves A false.
            foreach(SetFlagInfo nodes in SetFlagNodes)
            {
	            if (nodes.Flag.Length == 0)
		            continue;

				Manuscriptor.SetFlag(nodes.Flag, nodes.Set);
            }
        }
    }
}
