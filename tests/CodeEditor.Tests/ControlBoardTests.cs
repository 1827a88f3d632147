/*
 * Checks on the headless Eto platform that a ControlBoard's left trays (the one it starts with at
 * index 0, then two created after it) are shown by index, take the board's tray spacing, and fall
 * back to the first tray when the shown one is removed.
 */
using EtoHeadless;
using RhinoCodeEditor.Controls;
using Xunit;

namespace CodeEditor.Tests
{
  public class ControlBoardTests
  {
    [Fact]
    public void LeftTraysSwitchByIndexAndRemovingTheShownOneFallsBackToTheFirst()
    {
      HeadlessPlatform.Initialize();
      var board = new ControlBoard { LeftTraysSpacing = 3 };
      var first = board.LeftTray;
      var markdown = board.CreateLeftTray();
      var compact = board.CreateLeftTray();

      board.SetLeftTray(2);
      Assert.Same(compact, board.LeftTray);
      Assert.Equal(3, compact.Spacing);

      board.RemoveLeftTray(2);
      Assert.Same(first, board.LeftTray);

      board.SetLeftTray(1);
      Assert.Same(markdown, board.LeftTray);
      // After the removal only two trays are left, so index 5 is past the end and the board shows
      // no left tray at all.
      board.SetLeftTray(5);
      Assert.Null(board.LeftTray);
    }
  }
}
