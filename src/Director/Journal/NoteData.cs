/*
 * Asset holding one note: its story pages, its name, the text and image style used to show it, its
 * category and place in a series, the event name raised on opening, overlay settings, and sounds
 * for reading and for the first read.
 */
namespace Director.Journal
{
    using Story;
    using System.Collections.Generic;
    using UnityEngine;
    using UI;

    public class NoteData : ScriptableObject
    {
        public List<StoryLine> StoryPages;

        public Color ImageColor = Color.white;
        public Color FontColor = Color.black;
        public int FontSize = 20;
        public TextAnchor Anchor = TextAnchor.MiddleCenter;
        /// <summary>
        /// Scale applied to the note's background image; 1 means unchanged.
        /// </summary>
        public float ImageSizeMultiplier = 1f;
        public List<Sprite> BackgroundImages;

        public StoryLine Name;

        public NotesScreen.NoteCategory Category;

        public Font Font;

        public NotesScreen.NoteSeries PartOfSeries;

        /// <summary>
        /// This note's position within the PartOfSeries it belongs to.
        /// </summary>
        public int NumberInSeries;

        public ReadNoteScreen.NoteTextType NoteTextType;

        public string EventOnOpen;

        public bool DisableTextOverlay;

        public TextAnchor OverlayAnchor;

        public Sound.SoundEvent ReadSound;

        public Sound.SoundEvent FirstTimeSound;
    }
}
