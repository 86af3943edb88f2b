/*
 * Builds a 3 x 2 puzzle box with a reset button and a save icon, then works it from the player's
 * close-up view by entering, clicking and leaving. The first test expects one press to bring every
 * button down, open the box and write its done state to the save file once the player leaves. The
 * second expects the reset button to restore the starting pattern and to ignore a second press
 * that comes within one second.
 */
using System.IO;
using System.Linq;
using Game.PuzzleBox;
using SaveGame;
using UnityEngine;
using Xunit;
using State = Characters.Player.MovementState.PlayerMovementState.MovementState;

namespace Game.Tests.Puzzles1;

// The puzzle box: a 3 x 2 grid of buttons, all down but the two next to the first one, and its reset button;
// the save icon that saving shows.
public class PuzzleBoxTests : PuzzleTest
{
    readonly Game.PuzzleBox.PuzzleBox _box;
    /// <summary>
    /// Indexed [x, y]. Enumerating it goes row by row, giving [0,0], [0,1], [1,0], [1,1], [2,0],
    /// [2,1], which is the order Pattern compares.
    /// </summary>
    readonly PuzzleBoxButton[,] _buttons = new PuzzleBoxButton[3, 2];
    readonly GameObject _reset;

    public PuzzleBoxTests()
    {
        _box = Build(() =>
        {
            var box = Solid("PuzzleBox", new Vector3(0f, 1.5f, 1.2f), 0.4f).AddComponent<Game.PuzzleBox.PuzzleBox>();
            (box.NumberInX, box.NumberInY, box.PlayerTarget, box.BricksParent) = (3, 2, View(new Vector3(0f, 1.75f, 0.3f)), Make("Bricks", Vector3.zero));
            (box.RotationSpeed, box.PressedRotationAngles, box.OpenAnimation, box.OpenSound) = (900f, new Vector3(90f, 0f, 0f), Clip("open"), Sound("PuzzleBox/Open"));
            for (int y = 0; y < 2; y++)
            for (int x = 0; x < 3; x++)
            {
                // Buttons sit 0.1 apart in front of the box at z 1, with x from -0.1 to 0.1 and y
                // from 1.7 to 1.8. Each gets a Cylinder child whose local rotation
                // CylindersShowThePattern reads.
                var button = _buttons[x, y] = Solid($"Brick{x}{y}", new Vector3(-0.1f + 0.1f * x, 1.7f + 0.1f * y, 1f), 0.06f, box.BricksParent.transform).AddComponent<PuzzleBoxButton>();
                Make("Cylinder", button.transform.position, button.transform);
                (button.PuzzleBox, button.StartAsPressed) = (box, (x, y) != (1, 0) && (x, y) != (0, 1));
            }
            Solid("ResetButton", new Vector3(0.25f, 1.75f, 1f), 0.06f).AddComponent<PuzzleBoxResetButton>().PuzzleBox = box;
            Saved(box.gameObject, "PuzzleBox");
            Make("SaveIcon", Vector3.zero, null, typeof(Animation), typeof(UI.SaveIconImage));
            return box;
        });
        _reset = GameObject.Find("ResetButton");
        // Half a second lets the cylinders settle into the start pattern, since at RotationSpeed
        // 900 a 90-degree turn takes 0.1 s.
        Run(0.5f);
    }

    bool[] Pattern => _buttons.Cast<PuzzleBoxButton>().Select(b => b.IsPressedDown).ToArray();

    // Each button's cylinder is turned down exactly when the button counts as down.
    void CylindersShowThePattern() => Assert.All(_buttons.Cast<PuzzleBoxButton>(), b =>
        Assert.Equal(b.IsPressedDown, Quaternion.Angle(Quaternion.Euler(-90f, 0f, 0f), b.transform.GetChild(0).localRotation) < 1f));

    [Fact]
    public void APressFlipsItsNeighboursAndAllDownOpensTheBoxWhichIsSavedOnLeaving()
    {
        Story();
        Enter(_box.gameObject);
        Assert.Equal(State.PuzzleBox, Mode);
        // Pressing [0, 0] flips its two up neighbours, [1, 0] and [0, 1], down while it stays
        // down, so all six end down.
        Click(_buttons[0, 0].gameObject);
        Assert.True(_box.IsDone);
        Assert.True(_box.OpenAnimation.isPlaying);
        Assert.Equal(1, Posted("PuzzleBox/Open"));

        Leave();
        Assert.Equal(State.FPS, Mode);
        Assert.False(_box.gameObject.activeSelf);
        WaitFor(() => File.Exists(SaveGameManager.SavePath));
        Assert.Contains("\"PuzzleBox_IsDone\": true", File.ReadAllText(SaveGameManager.SavePath));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheResetButtonRestoresTheStartAtMostOncePerSecond()
    {
        var start = Pattern;
        CylindersShowThePattern();
        Enter(_box.gameObject);
        Click(_buttons[2, 1].gameObject);
        Assert.True(_buttons[2, 1].IsPressedDown);
        Assert.False(_buttons[1, 1].IsPressedDown || _buttons[2, 0].IsPressedDown);
        // Each Click waits 0.4 s after pressing, so this reset press and the one below are about
        // 0.8 s apart, inside the one-second lockout. The Run(1f) that follows clears the lockout.
        Click(_reset);
        Assert.Equal(start, Pattern);

        Click(_buttons[2, 1].gameObject);
        Click(_reset);
        Assert.NotEqual(start, Pattern);
        Run(1f);
        Click(_reset);
        Assert.Equal(start, Pattern);
        Run(0.5f);
        CylindersShowThePattern();
        Assert.False(_box.IsDone);
    }
}
