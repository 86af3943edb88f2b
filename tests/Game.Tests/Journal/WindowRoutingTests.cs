// GUIWindowHandler's routing of the window keys, Escape and the pause menu.
using Characters.Player;
using Characters.Player.MovementState;
using Director;
using Director.Manuscript.Actions;
using Host;
using Sound;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Windows
{
    public class WindowRoutingTests : WindowTest
    {
        /// <summary>
        /// A part counts as open only while it and all its parents are active.
        /// </summary>
        bool Open(string path) => UiPart(path).gameObject.activeInHierarchy;

        [Fact]
        public void ThePauseMenuStopsTimeLowersTheSoundAndPausesDialogueUntilClosedAndQuitGoesToTheMainMenu()
        {
            World();
            // Dialogue is playing before the pause so the test can check that it pauses and
            // resumes.
            DialogManager.PlayDialog(DialogSpeaker.Marie, "Lake/Line");
            // Cancel opens the pause menu. The 1.5 s wait comes before the mixer check, which
            // expects the dialogue level below 0.35 linear.
            Tap("Cancel");
            Run(1.5f);
            Assert.True(Ui.IsInMenu());
            Assert.Equal(0f, Time.timeScale);
            Assert.True(SubTitles.Paused && PuzzleBoxSubtitles.Paused && RetrospectSubtitles.Paused);
            Assert.False(Playing("Lake/Line"));
            Assert.True(MixerLinear("DialogueVolume") < 0.35f);

            // Closing the menu restores time scale 1, unpauses the subtitles and dialogue and
            // brings the dialogue level above 0.95.
            Tap("Cancel");
            Run(1.5f);
            Assert.False(Ui.IsInMenu());
            Assert.Equal(1f, Time.timeScale);
            Assert.False(SubTitles.Paused);
            Assert.True(Playing("Lake/Line"));
            Assert.True(MixerLinear("DialogueVolume") > 0.95f);

            Tap("Cancel");
            // Quit loads the mainMenu scene registered in Build, removes /UI and leaves time scale
            // at 1.
            Click("InGameMenu/Quit");
            Assert.Equal("mainMenu", SceneManager.GetActiveScene().name);
            Assert.Null(GameObject.Find("/UI"));
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void WindowKeysOpenCloseAndSwitchTheInventoryAndTheNotebookTabsAndEscapeClosesThem()
        {
            World();
            Tap("Inventory");
            Assert.True(Open("InventoryWindow"));
            Tap("Inventory");
            Assert.False(Open("InventoryWindow"));

            // Shown screen text is dismissed by the inventory key.
            ScreenText.ShowText("Hello", Vector2.zero);
            Tap("Inventory");
            Assert.False(ScreenText.Active);
            // Window keys switch straight from one window or notebook tab to another. Tapping the
            // key of the open tab again closes the notebook.
            Tap("Notes");
            Assert.True(Open("Notebook/Notes") && !Open("InventoryWindow"));
            Tap("Objectives");
            Assert.True(Open("Notebook/Objectives") && !Open("Notebook/Notes"));
            Tap("Hints");
            Assert.True(Open("Notebook/Hints") && !Open("Notebook/Objectives"));
            Tap("Hints");
            Assert.False(Open("Notebook"));

            Tap("Objectives");
            Tap("Cancel");
            Assert.False(Open("Notebook") || Ui.IsInMenu());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void KeysWaitForTheLoadingAndADisabledNotebookOrAPuzzleKeepsTheWindowsShut()
        {
            // Build is used without World's 1.6 s wait. At 1 s the inventory key still does
            // nothing; after 0.6 s more, past the 1.5 s loading wait, keys would work.
            Build(Scenes.Chapter("One").Connect(On("Busy"), Node<SetEnableNotebookNode>(n => n.Enable = false)));
            Run(1f);
            Tap("Inventory");
            Assert.False(Open("InventoryWindow"));
            Run(0.6f);

            // The node disables the notebook, which keeps both the inventory and the notebook
            // shut. The flag is then cleared for the rest of the test.
            Manuscriptor.RunEvent("Busy");
            Engine.Frame();
            Tap("Inventory");
            Tap("Notes");
            Assert.False(Open("InventoryWindow") || Open("Notebook"));
            PlayerCamera.Instance.DisableNotebook = false;

            // With a pad connected and the player in the Shoot state, the inventory stays shut and
            // Cancel opens no pause menu.
            var pad = Rewired.ReInput.ConnectJoystick("Pad");
            PlayerCamera.Instance.SetMovementState(PlayerMovementState.MovementState.Shoot);
            Engine.Frame();
            Tap("Inventory");
            Assert.False(Open("InventoryWindow"));
            Tap("Cancel");
            Assert.False(Ui.IsInMenu());
            Rewired.ReInput.DisconnectJoystick(pad);
        }
    }
}
