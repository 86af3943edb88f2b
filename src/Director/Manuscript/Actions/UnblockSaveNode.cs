/*
 * On entry, lifts the save block in SaveGameManager and, unless this is turned off, saves straight
 * away.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using UI;

namespace Director.Manuscript.Actions
{
    public class UnblockSaveNode :  ManuscriptAction
    {
        /// <summary>
        /// Defaults to true, so a new node also saves after unblocking.
        /// </summary>
        public bool SaveAfterUnblock = true;

        public override Vector2 NodeDrawSize
        {
            get
            {
                return base.NodeDrawSize + Vector2.left * 40f + Vector2.up * 10f;
            }
        }

        public override string Identifier
        {
            get
            {
                return "Save/Unblock Save";
            }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            base.EnterNode(manuscriptHandler, currentManuscript);

            // Unblocking comes first, so the save right after it runs with saves already
            // unblocked.
            SaveGame.SaveGameManager.BlockSaves(false);
            if (SaveAfterUnblock)
            {
                SaveGame.SaveGameManager.SaveGame(string.Empty);
            }
        }
    }
}
