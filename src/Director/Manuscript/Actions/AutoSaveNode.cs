/*
 * On entry, asks SaveGameManager to save the game and passes EventToRun along with the request.
 */
using UnityEngine;
using SaveGame;
using Director.Inventory;

namespace Director.Manuscript.Actions
{
    public class AutoSaveNode : ManuscriptAction
    {
        /// <summary>
        /// Defaults to an empty string, so a node left unedited still passes a non-null value to
        /// SaveGame.
        /// </summary>
        public string EventToRun = string.Empty;

        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize - Vector2.right * 50 + Vector2.up * 26; }
        }

        public override string Identifier
        {
	        get { return "Save/Auto Save"; }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
	        base.EnterNode(manuscriptHandler, currentManuscript);

            SaveGameManager.SaveGame(EventToRun);
        }
    }
}
