/*
 * Starts loading SceneName on entry. The manuscript then waits at this node until SceneLoader no
 * longer reports that scene as loading. The node's single output is named Wait.
 */
using UnityEngine;
using Director.Inventory;

namespace Director.Manuscript.Actions
{
    public class LoadSceneNode : ManuscriptAction
    {
        public string SceneName;

        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize - Vector2.right * 65 + Vector2.up * 10; }
        }

        public override string Identifier
        {
            get { return "Game/Load Scene"; }
        }

        public override string[] OutputNames
        {
            get { return new string[] { "Wait" }; }
        }

        public override void Process(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            // This check runs again on every Process call. base.Process runs only on a call where
            // the scene is not loading, which includes a load that completed before the first
            // check.
            if (!SceneLoader.Instance.IsSceneLoading(SceneName))
	        {
                base.Process(manuscriptHandler, currentManuscript);
	        }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
	        base.EnterNode(manuscriptHandler, currentManuscript);

			SceneLoader.Instance.LoadScene(SceneName);
        }
    }
}
