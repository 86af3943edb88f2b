/*
 * On entry, raises the unlocked chapter stored in OptionsManager to the node's chapter and saves
 * the options. It never lowers the stored chapter.
 */
using UnityEngine;
using Director.Achievements;
using Game.Options;

namespace Director.Manuscript.Actions
{
    public class UnlockChapterNode : ManuscriptAction
    {
        public int ChapterToUnlock;

        public override Vector2 NodeDrawSize
        {
            get
            {
                return base.NodeDrawSize + Vector2.up * 10f + Vector2.left * 10f;
            }
        }

        public override string Identifier
        {
            get
            {
                return "Save/Unlock Chapter";
            }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            base.EnterNode(manuscriptHandler, currentManuscript);

            // With chapter 3 unlocked, a node for 2 changes nothing and skips the save, while a
            // node for 5 sets 5 and saves.
            if (OptionsManager.UnlockedChapter.Value < ChapterToUnlock)
            {
                OptionsManager.UnlockedChapter.Value = ChapterToUnlock;
                OptionsManager.SaveStatic();
            }
        }
    }
}
