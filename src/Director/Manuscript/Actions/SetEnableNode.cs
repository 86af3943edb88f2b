/*
 * On entry, sets the active state of scene objects listed in SetEnableNodes. Each entry names
 * objects through ToggableGameObject.Find and gives the state to apply. Entries with an empty
 * ObjectName are skipped, and every match for a name gets the same state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;
using Sirenix.OdinInspector;

namespace Director.Manuscript.Actions
{
    [Serializable]
    public class SetEnableInfo
    {
        public string ObjectName = string.Empty;
        public bool Enable = true;
    }

    public class SetEnabledNode : ManuscriptAction
    {
        public List<SetEnableInfo> SetEnableNodes = new List<SetEnableInfo>(); 

        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize + Vector2.up * (5 + SetEnableNodes.Count * 20) - Vector2.right * 40; }
        }

        public override string Identifier
        {
            get { return "Game/Set Enabled"; }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
	        base.EnterNode(manuscriptHandler, currentManuscript);

            foreach(SetEnableInfo nodes in SetEnableNodes)
            {
	            if (nodes.ObjectName.Length == 0)
		            continue;

				var infoCopy = nodes;
				// Find can return several objects for one name, unlike the FindFirst lookup that
				// the camera node uses.
				var objectsFound = ToggableGameObject.Find(infoCopy.ObjectName);

				foreach(var found in objectsFound)
				{
					found.gameObject.SetActive(nodes.Enable);
				}
            }
        }
    }
}
