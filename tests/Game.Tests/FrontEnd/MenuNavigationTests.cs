// Menu navigation by controller and mouse: the main menu's and a page's hand-over between a controller and the mouse,
// the chapter list walked by the controller and scrolled to the chosen chapter, Back closing only the innermost page
// (not while a dropdown's list is open), a page's return button, and the in-game button list that follows the
// player's movement input.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rewired;
using SaveGame;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Scenes = Host.Scenes;

namespace Game.Tests.FrontEnd
{
    public class MenuNavigationTests : FrontEndTest
    {
        /// <summary>
        /// Name of the object the event system has selected, or null when nothing is selected.
        /// </summary>
        static string Selected => EventSystem.current.currentSelectedGameObject?.name;
        /// <summary>
        /// The menu's GraphicRaycaster is on only while the mouse leads.
        /// </summary>
        static bool Pointing => At<GraphicRaycaster>("/MainMenu").enabled;

        [Fact]
        public void AControllerTakesTheMenuAndItsPagesAndMovingTheMouseGivesThemBack()
        {
            // A save file makes Continue open, so it is the first button a controller selects.
            File.WriteAllText(SaveGameManager.SavePath, "{}");
            Launch();
            var pad = ReInput.ConnectJoystick("Xbox Controller");
            Run(0.1f);
            Assert.Equal("Continue", Selected);
            // With a controller the mouse is shut out: the raycaster is off and the cursor hidden.
            Assert.False(Pointing || Cursor.visible);

            // A page selects its own first button when it opens; on Options that is Back, whose
            // controller glyph is shown.
            Do("click", StartPage + "Options");
            Assert.Equal("Back", Selected);
            Assert.True(At<Image>(OptionsPage + "Back/Glyph").enabled);
            // Moving the mouse hands the pointer back and clears the selection.
            Input.mousePosition = new Vector3(100f, 100f, 0f);
            Engine.Frame();
            Assert.True(Pointing && Cursor.visible);
            Assert.Null(Selected);
            // A controller axis takes the menu again and selects Back once more.
            ReInput.SetAxis("UIVertical", 1f);
            Run(0.05f);
            Assert.False(Pointing);
            Assert.Equal("Back", Selected);

            // The assertions follow the disconnect with no frame in between, so the hand-back,
            // glyph included, happens in the disconnect itself.
            ReInput.DisconnectJoystick(pad);
            Assert.True(Pointing && Cursor.visible);
            Assert.False(At<Image>(OptionsPage + "Back/Glyph").enabled);
        }

        [Fact]
        public void TheControllerWalksTheChapterListWhichScrollsTheChosenChapterIntoView()
        {
            Launch();
            Do("click", StartPage + "Chapters");
            Run(0.1f);
            var content = At<RectTransform>("/MainMenu/Chapters/List/Viewport/Content");
            // The list opens on LowerGarden.
            Assert.Equal("LowerGarden", Selected);
            // The axis stays at -1 from here on, so the walk keeps going down the list.
            ReInput.SetAxis("UIVertical", -1f);
            Engine.Frame();
            // The first step comes in the same frame as the input.
            Assert.Equal("UppderGarden", Selected);
            Run(0.2f);
            // After 0.2 s it has not moved, and by 0.35 s it has taken the second step, so the
            // repeat falls between those two times.
            Assert.Equal("UppderGarden", Selected);
            Run(0.15f);
            Assert.Equal("Attic", Selected);
            // The content is scrolled to 2 * 60 - 55 = 65 with Attic chosen.
            Assert.Equal(2 * 60f - 55f, content.anchoredPosition.y, 3);
            Run(4f);
            // Four more seconds with the axis held end the walk at Dream, with the content at 60 *
            // 11 - 300 = 360.
            Assert.Equal("Dream", Selected);
            Assert.Equal(60f * 11 - 300f, content.anchoredPosition.y, 3);

            // A selection made with the mouse scrolls nothing.
            Input.SetMouseButton(0, true);
            Engine.Frame();
            // After the mouse press, the axis moves the selection back up to Well, but the content
            // stays at 360.
            ReInput.SetAxis("UIVertical", 1f);
            Run(0.25f);
            Assert.Equal("Well", Selected);
            Assert.Equal(60f * 11 - 300f, content.anchoredPosition.y, 3);
        }

        [Fact]
        public void BackClosesOnlyTheInnermostPageAndWaitsWhileADropdownIsOpen()
        {
            Launch();
            Do("click", StartPage + "Options");
            // Clicking Quality opens its dropdown list, and Cancel while it is open leaves Options
            // open.
            Do("click", OptionsPage + "Quality");
            Do("press", "Cancel");
            Assert.True(Active("/MainMenu/Options"));
            // Closing the dropdown directly lets the next Cancel act.
            At<Dropdown>(OptionsPage + "Quality").Hide();

            GameObject controls = null, keys = null;
            Engine.Build(() =>
            {
                // A page built before the page that holds it runs its Update first.
                keys = Scenes.Make("Keys", null, typeof(SwitchScreenStack));
                controls = Scenes.Make("Controls", GameObject.Find("/MainMenu/Options").transform);
                // Controls, a page under Options, takes Quality as its other screen, and Keys is
                // then moved under Controls, so Keys is the innermost page.
                controls.AddComponent<SwitchScreenStack>().OtherScreen = GameObject.Find("/MainMenu/Options/Quality");
                keys.transform.SetParent(controls.transform, false);
            });
            // Each Cancel closes one page from the inside out, Keys and then Controls, while
            // Options stays open.
            Do("press", "Cancel");
            Assert.False(keys.activeSelf);
            Assert.True(controls.activeSelf);
            Do("press", "Cancel");
            Assert.False(controls.activeSelf);
            Assert.True(Active("/MainMenu/Options"));
            // ControllerBack closes Options as well and returns to the start page.
            Do("press", "ControllerBack");
            Assert.False(Active("/MainMenu/Options"));
            Assert.True(Active("/MainMenu/StartInMenu"));
        }

        [Fact]
        public void ControllerBackClicksAPagesReturnButtonOnlyWhileAControllerLeads()
        {
            Launch();
            int clicks = 0;
            Engine.Build(() =>
            {
                // A page with a return button is built under the menu, and the button's clicks are
                // counted.
                var page = Scenes.Make("Credits", GameObject.Find("/MainMenu").transform).AddComponent<ControllerInMenu>();
                page.GraphicRaycaster = At<GraphicRaycaster>("/MainMenu");
                page.ReturnButton = Scenes.Make("Close", page.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
                page.ReturnButton.onClick.AddListener(() => clicks++);
            });
            // While the mouse leads, ControllerBack clicks nothing.
            Do("press", "ControllerBack");
            Engine.Frame();
            Assert.Equal(0, clicks);
            // Once a controller is connected and has taken the menu, the same press clicks the
            // return button once.
            ReInput.ConnectJoystick("Xbox Controller");
            Run(0.05f);
            Do("press", "ControllerBack");
            Engine.Frame();
            Assert.Equal(1, clicks);
        }

        [Theory]
        [InlineData(true, new[] { "C", "B", "C" })]
        [InlineData(false, new[] { "A", "A", "B" })]
        public void AnInGameButtonListFollowsTheMovementInputOnceEachInterval(bool loop, string[] expected)
        {
            // A new game provides the in-game canvas that the list is placed under.
            NewGame();
            var seen = new List<string>();
            Engine.Build(() =>
            {
                var list = Scenes.Make("Choices", GameObject.Find("/UI/Canvas").transform).AddComponent<SwitchBetweenButtonsMenu>();
                list.Loop = loop;
                // Buttons A, B and C, in that order; A is selected as soon as the list is built.
                list.Buttons = new[] { "A", "B", "C" }.Select(n => Scenes.Make(n, list.transform, typeof(Image), typeof(Button)).GetComponent<Button>()).ToList();
            });
            Assert.Equal("A", Selected);
            // Each step holds the axis for one frame, then releases it for 0.55 s in all, and the
            // selection must not move while the axis is at rest.
            foreach (var axis in new[] { 1f, 1f, -1f })
            {
                ReInput.SetAxis("Vertical", axis);
                Engine.Frame();
                seen.Add(Selected);
                ReInput.SetAxis("Vertical", 0f);
                Run(0.2f);
                Assert.Equal(seen.Last(), Selected);
                Run(0.35f);
            }
            // A positive axis moves back through the list. With Loop, A wraps to C, then goes to
            // B, then down to C again; without Loop, A stays at A twice, then moves down to B.
            Assert.Equal(expected, seen);
        }
    }
}
