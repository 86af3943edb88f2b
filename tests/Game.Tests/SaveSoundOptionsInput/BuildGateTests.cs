/*
 * Checks two things a player's build shows or hides: the menu's version label, filled from a story
 * line with a {0} slot, and the developer shortcuts, where the quick-save keys write no save and
 * the hidden scene-select button stays off.
 */
using System.Collections.Generic;
using System.IO;
using Director.Story;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Host.Scenes;

namespace Game.Tests.SaveSoundOptionsInput
{
    public class BuildGateTests : GameWorldTest
    {
        [Fact]
        public void MenuShowsTheGameVersionThroughItsFormatLine()
        {
            Text text = null;
            Engine.Build(() =>
            {
                var db = ScriptableObject.CreateInstance<StoryDatabase>();
                db.Lines = new List<StoryDatabase.TextValue> { new StoryDatabase.TextValue { Key = "UI/Version", Value = new List<string> { "Version {0}" } } };
                text = Make("Version", null, typeof(Text)).GetComponent<Text>();
                // ShowVersionText puts the game version into the {0} of the raw line, so "Version
                // {0}" is expected to read "Version 1.4.1486".
                text.gameObject.AddComponent<ShowVersionText>().VersionLine = db.GetLineRaw("UI/Version");
            });
            Assert.Equal("Version 1.4.1486", text.text);
        }

        [Fact]
        public void APlayersBuildHasNoQuickSaveNorHiddenDeveloperButtons()
        {
            NewGame();
            GameObject label = null;
            Button button = null;
            Engine.Build(() =>
            {
                button = Make("SceneSelect", null, typeof(Button), typeof(HiddenButtonKeyCombo)).GetComponent<Button>();
                Make("Label", button.transform);
                label = button.transform.GetChild(0).gameObject;
            });
            Input.SetKey(KeyCode.F5, true);
            Input.SetKey(KeyCode.F8, true);
            Run(0.5f);
            // F5 and F8 were held for half a second, yet no save.json may appear under the data
            // path.
            Assert.False(File.Exists(SaveFile));
            Assert.False(button.enabled);
            Assert.False(label.activeSelf);
        }
    }
}
