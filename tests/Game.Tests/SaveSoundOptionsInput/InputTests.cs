/*
 * Checks the input layer over Rewired: LRInput reading player zero once the event-system scene has
 * started Rewired, default and saved keyboard maps, the controller glyph picked from joystick
 * bindings, cursor locking as windows open and close, and the main menu's switch between mouse and
 * controller focus. Map fetches player zero's controller map of a given type, which the binding
 * tests edit before querying LRInput. The test that persists bindings uses Engine.Reset to stand
 * for a new launch, and the options manager's SaveStatic to write them.
 */
using System.Collections.Generic;
using Director.Journal;
using Director.Story;
using Game.Options;
using Rewired;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Host.Scenes;

namespace Game.Tests.SaveSoundOptionsInput
{
    public class InputTests : GameWorldTest
    {
        static ControllerMap Map(ControllerType type) => ReInput.players.GetPlayer(0).controllers.maps.GetMap(type);

        [Fact]
        public void RewiredStartsWithItsSceneAndLRInputReadsPlayerZero()
        {
            // Rewired is ready only after the event-system scene is built; every read below
            // depends on that.
            Assert.False(ReInput.isReady);
            Engine.Build(EventSystemScene);
            Assert.True(ReInput.isReady);

            ReInput.SetButton("Interact", true);
            ReInput.SetAxis("MoveHorizontal", 0.5f);
            Engine.Frame();
            // A press counts as button-down only on the first frame after it is set; on the next
            // frame it reads as held, and a release shows as button-up on the frame after it.
            Assert.True(LRInput.GetButtonDown("Interact"));
            Assert.Equal(0.5f, LRInput.GetAxis("MoveHorizontal"));
            Engine.Frame();
            Assert.False(LRInput.GetButtonDown("Interact"));
            Assert.True(LRInput.GetKey("Interact"));
            ReInput.SetButton("Interact", false);
            Engine.Frame();
            Assert.True(LRInput.GetButtonUp("Interact"));

            // The input manager's default maps: keys for the actions, and a key's pole for an axis.
            Input.SetKey(KeyCode.E, true);
            Assert.True(LRInput.GetButton("Interact"));
            Input.SetKey(KeyCode.S, true);
            Assert.Equal(-1f, LRInput.GetAxis("Vertical"));
            // Every element bound to the action is named, joined by a slash; an action with no
            // binding reads "Unassigned".
            Assert.Equal("E/Left Mouse Button", LRInput.GetAssignButtonTo("Interact"));
            Assert.Equal("Unassigned", LRInput.GetAssignButtonTo("ControllerBack"));
            Assert.Empty(Engine.Exceptions);
        }

        [Theory]
        [InlineData(LRInput.ControllerButtonType.XboxA, "", "A")]
        [InlineData(LRInput.ControllerButtonType.Cross, "", "Cross")]
        [InlineData(LRInput.ControllerButtonType.LeftTrigger, "", "Left Trigger")]
        [InlineData(LRInput.ControllerButtonType.XboxB, "Paddle 1", "Paddle 1", "B")]
        [InlineData(LRInput.ControllerButtonType.None, "Paddle 2", "Paddle 2")]
        public void ControllerGlyphIsTheFirstKnownJoystickBinding(LRInput.ControllerButtonType expected, string unknown, params string[] elements)
        {
            Engine.Build(EventSystemScene);
            foreach (var element in elements) Map(ControllerType.Joystick).CreateElementMap("Interact", element);
            // With no joystick connected, the glyph is None whatever the map holds.
            Assert.Equal(LRInput.ControllerButtonType.None, LRInput.GetAssignControllerButtonTo("Interact", out _));

            ReInput.ConnectJoystick("Xbox Controller");
            // The first element with a known glyph decides the result, and a name without a glyph
            // met before it comes back through the out parameter: Paddle 1 then B gives XboxB with
            // "Paddle 1", and Paddle 2 alone gives None with "Paddle 2".
            Assert.Equal(expected, LRInput.GetAssignControllerButtonTo("Interact", out var name));
            Assert.Equal(unknown, name);
        }

        [Fact]
        public void KeyBindingsSavedWithTheOptionsComeBackOnTheNextLaunch()
        {
            Engine.Build(() => { EventSystemScene(); Make("OptionsManager").AddComponent<OptionsManager>().MasterVolumeMixer = Mixer; });
            // Clearing the keyboard map first removes the default Space binding for Jump, so only
            // J is saved.
            Map(ControllerType.Keyboard).ClearElementMaps();
            Map(ControllerType.Keyboard).CreateElementMap("Jump", "J", KeyCode.J);
            OptionsManager.SaveStatic();

            Engine.Reset();
            Engine.Build(EventSystemScene);
            Input.SetKey(KeyCode.Space, true);
            Assert.False(LRInput.GetButton("Jump")); // the saved binding wins over the default one
            Input.SetKey(KeyCode.J, true);
            Assert.True(LRInput.GetButton("Jump"));
            Assert.Equal("J", LRInput.GetAssignButtonTo("Jump"));
        }

        [Fact]
        public void CursorLocksInPlayAndIsFreedWhileAWindowIsOpen()
        {
            GameObject pause = null;
            Engine.Build(() =>
            {
                Make("SceneLoader", null, typeof(global::Director.SceneLoader));
                var ui = Make("UI", null, typeof(Canvas)).AddComponent<GUIWindowHandler>();
                ui.Canvas = ui.GetComponent<Canvas>();
                pause = Make("InGameMenu", ui.transform, typeof(InGameMenu));
                pause.SetActive(false);
                ui.InGameMenu = pause.transform;
                foreach (var name in new[] { "Inventory", "EnterLockCode", "EnterLockCodeGarden" })
                    Make(name, ui.transform).SetActive(false);
                ui.InventoryWindow = ui.transform.Find("Inventory");
                ui.EnterLockCodeWindow = ui.transform.Find("EnterLockCode");
                ui.EnterLockCodeGardenWindow = ui.transform.Find("EnterLockCodeGarden");
                var notebook = Make("Notebook", ui.transform);
                notebook.SetActive(false);
                ui.NoteScreen = Make("Notes", notebook.transform).AddComponent<NotesScreen>();
                Make("InputManager").AddComponent<Util.InputManager>();
            });
            Run(0.1f);
            // With no window open the game is in play mode: the cursor is locked and hidden.
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.False(Cursor.visible);
            Assert.True(Util.InputManager.Instance.InFPSMode);

            pause.SetActive(true);
            Run(0.1f);
            // An open in-game menu confines the cursor and shows it; closing the menu locks it
            // again.
            Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
            Assert.True(Cursor.visible);
            Assert.False(Util.InputManager.Instance.InFPSMode);

            pause.SetActive(false);
            Run(0.1f);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.True(Util.InputManager.Instance.InFPSMode);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void InTheMainMenuTheCursorStaysFree()
        {
            Register();
            // Loading the registered main-menu scene on its own must leave the cursor confined and
            // visible, not in play mode.
            UnityEngine.SceneManagement.SceneManager.LoadScene("mainMenu");
            Run(0.2f);
            Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
            Assert.True(Cursor.visible);
            Assert.False(Util.InputManager.Instance.InFPSMode);
        }

        [Fact]
        public void MainMenuHandsTheFocusToAControllerAndBackToTheMouse()
        {
            GraphicRaycaster raycaster = null;
            Button start = null;
            Engine.Build(() =>
            {
                EventSystemScene();
                var menu = Make("MainMenu", null, typeof(Canvas), typeof(GraphicRaycaster));
                raycaster = menu.GetComponent<GraphicRaycaster>();
                var controller = menu.AddComponent<ControllerInMainMenu>();
                controller.GraphicRaycaster = raycaster;
                controller.ContinueButton = Make("Continue", menu.transform, typeof(Button)).GetComponent<Button>();
                // Continue is not interactable, and the controller's selection is expected to land
                // on Start.
                controller.ContinueButton.interactable = false;
                controller.StartButton = start = Make("Start", menu.transform, typeof(Button)).GetComponent<Button>();
            });
            Run(0.1f);
            Assert.True(raycaster.enabled);

            var pad = ReInput.ConnectJoystick("Xbox Controller");
            Run(0.1f);
            Assert.False(raycaster.enabled);
            Assert.False(Cursor.visible);
            Assert.Equal(start.gameObject, EventSystem.current.currentSelectedGameObject);

            ReInput.DisconnectJoystick(pad);
            // Disconnecting acts at once, with no frame run: mouse raycasting and the cursor
            // return and the selection is cleared.
            Assert.True(raycaster.enabled);
            Assert.True(Cursor.visible);
            Assert.Null(EventSystem.current.currentSelectedGameObject);
        }
    }
}
