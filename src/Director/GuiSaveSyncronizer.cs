/*
 * Lets the save system store and restore the note, hint and objectives journal screens by
 * forwarding Save and Load to those screens on the GUIWindowHandler found on the root UI object.
 */
using SaveGame;
using UI;
using UnityEngine;

namespace Director
{
    /// <summary>
    /// Helper class to save and load the journal screens of the gui.
    /// </summary>
    internal class GuiSaveSyncronizer : MonoBehaviour, ISaveble
    {
        private GUIWindowHandler _guiWindowHandler;

        public void OnEnable()
        {
            // The handler is found on enable, so Save or Load before OnEnable has no handler to
            // call.
            _guiWindowHandler = GameObject.Find("/UI").GetComponent<GUIWindowHandler>();
        }

        public void Save(SaveData saveData)
        {
            _guiWindowHandler.NoteScreen.Save(saveData);
            _guiWindowHandler.HintScreen.Save(saveData);
            _guiWindowHandler.ObjectivesScreen.Save(saveData);
        }

        public void Load(SaveData saveData)
        {
            _guiWindowHandler.NoteScreen.Load(saveData);
            _guiWindowHandler.HintScreen.Load(saveData);
            _guiWindowHandler.ObjectivesScreen.Load(saveData);
        }
    }
}
