/*
 * On entry, asks SceneLoader to unload each scene named in the list, in list order. The node's
 * only output is named Wait.
 */
using System.Collections.Generic;
using UnityEngine;

using Sirenix.OdinInspector;
using UI;

namespace Director.Manuscript.Actions
{
    public class UnloadSceneNode : ManuscriptAction
    {
        public List<string> UnloadScenes = new List<string>();

        public override Vector2 NodeDrawSize
        {
            get
            {
                // Height grows by 20 per listed scene, so three scenes add 5 + 60 = 65, while the
                // width shrinks by 65.
                return base.NodeDrawSize - Vector2.right * 65f + Vector2.up * (5 + UnloadScenes.Count * 20);
            }
        }

        public override string Identifier
        {
            get
            {
                return "Game/Unload Scene";
            }
        }

        public override string[] OutputNames
        {
            get
            {
                return new string[] { "Wait" };
            }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            base.EnterNode(manuscriptHandler, currentManuscript);

            // An empty list unloads nothing, and a repeated name is passed to UnloadScene once for
            // each time it appears.
            foreach (string levelToUnload in UnloadScenes)
            {
                SceneLoader.Instance.UnloadScene(levelToUnload);
            }
        }
    }
}
