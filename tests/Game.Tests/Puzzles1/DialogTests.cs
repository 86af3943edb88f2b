/*
 * Drives the dialogue-options flow from story event to chosen flag. The constructor builds a
 * six-line story database whose third line is empty, and connects an options node to the "Ask"
 * event and each of its six outputs to its own flag. It then finds the options window's input and
 * its buttons. Each test fires "Ask", steps the engine, and checks which "Option" flag ran and
 * whether the window closed.
 */
using System.Collections.Generic;
using System.Linq;
using Director;
using Director.Manuscript.Actions;
using Director.Story;
using Game.Dialog;
using Rewired;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Puzzles1;

// The dialogue options: the story's options node shows them in the UI's options window, whose buttons (one per
// option) choose for a controller; the third option is left empty.
public class DialogTests : PuzzleTest
{
    readonly DialogInput _input;
    readonly Button[] _buttons;

    public DialogTests()
    {
        var db = ScriptableObject.CreateInstance<StoryDatabase>();
        // Keys run from Q/0 to Q/5 so the node's six lines can point at them by index. The empty
        // third value is what the tests expect to hide the third button.
        db.Lines = new[] { "Yes", "No", "", "Run", "Hide", "Wait" }.Select((t, i) => new StoryDatabase.TextValue { Key = "Q/" + i, Value = new List<string> { t } }).ToList();
        var options = Host.Scenes.Node<ShowOptionsDialogNode>(n =>
        {
            var lines = Enumerable.Range(0, 6).Select(i => new StoryLine { StoryDB = db, LinePath = "Q/" + i }).ToArray();
            (n.Line1, n.Line2, n.Line3, n.Line4, n.Line5, n.Line6) = (lines[0], lines[1], lines[2], lines[3], lines[4], lines[5]);
            // The second test relies on this default slot holding an empty line, so running out of
            // time chooses nothing.
            n.DefaultConversation = DefaultConversationOption.BottomRight;
        });
        var chapter = Story();
        Host.Scenes.Connect(chapter, On("Ask"), options);
        // Output i of the options node goes to flag "Option"+i, so choosing option i makes
        // Ran("Option"+i) true.
        for (int i = 0; i < 6; i++) Host.Scenes.Connect(chapter, options, Flag("Option" + i), i);
        Build(() => Make("EventSystem", Vector3.zero, null, typeof(EventSystem)));
        // The UI's options window: one button per option.
        _input = GameObject.Find("/UI").GetComponent<GUIWindowHandler>().DialogOptionsWindow.GetComponent<DialogInput>();
        // One second of choice time. The second test runs 1.5 s so that the progress fill reaches
        // 1 before it checks that the window is still open.
        _input.MaxOptionTime = 1f;
        _buttons = _input.OptionText.Select(t => t.GetComponent<Button>()).ToArray();
    }

    [Fact]
    public void AControllerChoosesWithTheOptionButtons()
    {
        // With a joystick connected, the first option button starts selected and clicking a button
        // chooses.
        ReInput.ConnectJoystick("Pad");
        Manuscriptor.RunEvent("Ask");
        Engine.Run(0.2f);
        Assert.True(_input.gameObject.activeSelf);
        Assert.False(_input.OptionText[2].gameObject.activeSelf);
        Assert.Same(_input.OptionText[0].gameObject, EventSystem.current.currentSelectedGameObject);
        _buttons[3].onClick.Invoke();
        Engine.Run(0.1f);
        Assert.True(Ran("Option3"));
        Assert.False(_input.gameObject.activeSelf);
    }

    [Fact]
    public void AnEmptyDefaultSlotLeavesTheChoiceOpenAfterTheTimeAndButtonsNeedAController()
    {
        Manuscriptor.RunEvent("Ask");
        // No controller is connected here, so this click is expected to choose nothing, as the
        // no-flag assertion below checks.
        _buttons[4].onClick.Invoke();
        Engine.Run(1.5f);
        Assert.True(_input.gameObject.activeSelf);
        Assert.True(_input.ProgressImage.fillAmount >= 1f);
        Assert.DoesNotContain(Enumerable.Range(0, 6), i => Ran("Option" + i));
        // The number keys choose options counting from one. Alpha3 would pick the empty third
        // option and runs nothing, while Alpha2 picks index 1 and closes the window.
        Input.SetKey(KeyCode.Alpha3, true);
        Engine.Frame();
        Input.SetKey(KeyCode.Alpha3, false);
        Engine.Frame();
        Assert.False(Ran("Option2"));
        Input.SetKey(KeyCode.Alpha2, true);
        Engine.Frame();
        Assert.True(Ran("Option1"));
        Assert.False(_input.gameObject.activeSelf);
    }
}
