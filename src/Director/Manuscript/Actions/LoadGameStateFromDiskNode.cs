/*
 * When processed, calls base.Process and then creates a new empty GameObject with a
 * GameLoaderComponent. There is no draw size override, so the base size is used.
 */
using UnityEngine;
using Game;

namespace Director.Manuscript.Actions
{
    public class LoadGameStateFromDiskNode : ManuscriptAction
    {
        public override string Identifier
        {
            get { return "Save/Load From Disk"; }
        }

        public override void Process(ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript)
        {
            base.Process(manuscriptHandler, currentManuscript);

            GameObject go = new GameObject();
            go.AddComponent<GameLoaderComponent>();
        }
    }
}
