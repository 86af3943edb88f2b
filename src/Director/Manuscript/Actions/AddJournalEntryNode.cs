/*
 * When the manuscript enters this node, it adds StoryLine to the journal screen found under the
 * root UI object. Each lookup step is checked, so a missing UI object, window handler or journal
 * screen means no entry is added.
 */
using UnityEngine;
using Director.Story;
using UI;

namespace Director.Manuscript.Actions
{
    public class AddJournalEntryNode : ManuscriptAction
    {
        public StoryLine StoryLine;

        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize + Vector2.right * 30 + Vector2.up * 77; }
        }

        public override string Identifier
        {
	        get { return "Story/Add Journal Entry"; }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
	        base.EnterNode(manuscriptHandler, currentManuscript);

            GameObject gui = GameObject.Find("/UI");

            if (gui != null)
            {
                GUIWindowHandler window = gui.GetComponent<GUIWindowHandler>();

                // The journal screen under the UI keeps the entry.
                if (window != null)
                {
                    // Passing true lets GetComponentInChildren find the journal screen even when
                    // it sits on an inactive object.
                    var journal = window.GetComponentInChildren<Director.Journal.JournalScreen>(true);
                    if (journal != null)
                        journal.AddEntry(StoryLine);
                }
            }
        }
    }
}
