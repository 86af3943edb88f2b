/*
 * Links a category button to the notes screen and to the note category it stands for, set in the
 * inspector.
 */
namespace Director.Journal
{
    using UnityEngine.UI;
    using UnityEngine;
    using UI;

    public class NoteCategoryButton : MonoBehaviour
    {
        public NotesScreen NotesScreen;

        public NotesScreen.NoteCategory Category = NotesScreen.NoteCategory.None;

        Button _button;

        private void Start()
        {
        }
    }
}
