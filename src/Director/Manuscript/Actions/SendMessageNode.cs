/*
 * On entry, calls a named method via Unity SendMessage on each target listed in SendMessageNodes,
 * skipping entries with an empty ObjectName. A name that starts with a slash is resolved by path
 * to one object. Any other name is matched against every loaded GameObject with exactly that name,
 * so one entry can reach several objects.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;

namespace Director.Manuscript.Actions
{
    [Serializable]
    public class SendMessageInfo
    {
        public string ObjectName = string.Empty;
        public string Method = string.Empty;
    }

    public class SendMessageNode : ManuscriptAction
    {
        public List<SendMessageInfo> SendMessageNodes = new List<SendMessageInfo>();

        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize + Vector2.up * (20 + SendMessageNodes.Count * 20) + Vector2.right * 60; }
        }

        public override string Identifier
        {
            get { return "Game/Send Message"; }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
	        base.EnterNode(manuscriptHandler, currentManuscript);

            foreach(SendMessageInfo nodes in SendMessageNodes)
            {
	            if (nodes.ObjectName.Length == 0)
	                continue;

	            var infoCopy = nodes;

                if (nodes.ObjectName.StartsWith("/"))
                {
                    // GameObject.Find only sees active objects. This SendMessage also requires a
                    // receiver, so Unity logs an error if no component has the method.
                    GameObject go = GameObject.Find(nodes.ObjectName);
					
                    if (go)
                    {
						go.SendMessage(infoCopy.Method);
                    }
                }
                else
                {
                    // FindObjectsOfTypeAll also returns inactive objects and loaded assets such as
                    // prefabs, and those receive the message too.
                    var targets = Resources.FindObjectsOfTypeAll<GameObject>().Where(p => p.name.Equals(infoCopy.ObjectName));
                    foreach (var go in targets)
                    {
                        go.SendMessage(nodes.Method, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
    }
}
