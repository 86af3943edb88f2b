/*
 * Adds NoteData to the note screen of the window handler on the root UI object when the manuscript
 * enters this node. Nothing happens if the UI object or its handler is absent.
 */
using UnityEngine;
using Director.Journal;
using UI;

namespace Director.Manuscript.Actions
{
    public class AddNoteNode : ManuscriptAction
    {
        public NoteData NoteData;

        public override Vector2 NodeDrawSize
        {
	        get { return base.NodeDrawSize + Vector2.up * 85 + Vector2.right * 60; }
        }

        public override string Identifier
        {
	        get { return "Story/Add Note"; }
        }

        public override void EnterNode(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
	        base.EnterNode(manuscriptHandler, currentManuscript);

            GameObject gui = GameObject.Find("/UI");

            if (gui != null)
            {
                GUIWindowHandler window = gui.GetComponent<GUIWindowHandler>();

                // Unity's implicit bool test treats a destroyed handler as missing, as well as a
                // null one.
                if (window)
                {
                    window.NoteScreen.AddNote(NoteData);
                }
            }
        }
    }
}
