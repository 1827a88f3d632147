/*
 * Holds an editor workspace: its id, the editor that last used it, its title, recent codes,
 * options, state and style. Serialization writes each part under its own key and leaves out empty
 * parts, and reading keeps the default for any key it does not find. WorkspaceEditor records which
 * editor last used the workspace and when. WorkspaceEditorWindow stores the window's placement
 * relative to the screen working area, then checks it against the connected screens before it is
 * reused.
 */
using System;
using System.Linq;
using Eto.Drawing;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodeEditor.Editor.Properties;

internal class Workspace : IEquatable<Workspace>, ISerializable
{
  public Guid Id { get; set; } = Guid.NewGuid();
  public WorkspaceEditor LastEditor { get; set; } = new();
  public string? Title { get; set; }
  public bool IsTitled => !string.IsNullOrWhiteSpace(Title);
  public RecentCodesRegistry RecentCodes { get; set; } = new();
  public WorkspaceOptions Options { get; set; } = new();
  public WorkspaceState State { get; set; } = new();
  public WorkspaceStyle Style { get; set; } = new();

  #region Methods

  /// <summary>
  /// A LastEditor Id of Guid.Empty means no editor has claimed the workspace, so any editor id
  /// matches.
  /// </summary>
  public bool IsEditedBy(Guid editorId) =>
    LastEditor.Id == editorId || LastEditor.Id == Guid.Empty;

  public string MakeUpTitle()
  {
    // Check to see it has code and take the first open one as the title.
    // Otherwise take the timestamp.
    int activeCodeIndex = State.ActiveCodeIndex is not null and > 0 ?
      State.ActiveCodeIndex.Value :
      0;

    var activeSnapshot = State.Codes.ElementAtOrDefault(activeCodeIndex);
    if (activeSnapshot is not null)
    {
      // For example, with three codes open the title becomes "Title (+ 2 other)".
      int alsoOpen = State.Codes.Count() - 1;
      if (alsoOpen < 1)
      {
        return activeSnapshot.Title;
      }

      return $"{activeSnapshot.Title} (+ {alsoOpen} other)";
    }

    // With no open code, the explorer folder path is used, and after that the last editor's
    // timestamp in local time.
    var uri = State.ExplorerFolder;
    if (uri is not null)
    {
      return uri.ToPath();
    }

    var timestamp = LastEditor.TimeStamp;
    timestamp = timestamp.ToLocalTime();
    return timestamp.ToString("MM/dd/yyyy h:mm tt");
  }

  #endregion

  #region IEquatable

  public bool Equals(Workspace? other)
  {
    if (other is null)
    {
      return false;
    }

    // A shared non-null project makes two workspaces equal, whatever their titles or other parts.
    // Otherwise titles must match ignoring case, or both be null, and then options, state and
    // style are compared.
    if (State.Project is not null &&
      other.State.Project is not null &&
      State.Project == other.State.Project)
    {
      return true;
    }
    else if (Title is null)
    {
      if (other.Title is not null)
      {
        return false;
      }
    }
    else if (other.Title is null || !Title.Equals(
      other.Title, StringComparison.OrdinalIgnoreCase))
    {
      return false;
    }

    if (Options != other.Options)
    {
      return false;
    }

    if (State != other.State)
    {
      return false;
    }

    if (Style != other.Style)
    {
      return false;
    }

    return true;
  }

  #endregion

  #region Overrides

  public override bool Equals(object? obj) => Equals(obj as Workspace);

  public override int GetHashCode()
  {
    return State.GetHashCode();
  }

  #endregion

  #region Serialization

  public void Read(IReader reader)
  {
    // The id is read with ReadGuid, not a Try read, while every key after it is optional.
    Id = reader.ReadGuid("id");

    if (reader.TryRead<WorkspaceEditor>("lastEditor", out var ed))
    {
      LastEditor = ed!;
    }

    if (reader.TryReadString("title", out var title))
    {
      Title = title;
    }

    if (reader.TryRead<RecentCodesRegistry>("recent", out var rc))
    {
      RecentCodes = rc!;
    }

    if (reader.TryRead<WorkspaceOptions>("options", out var opts))
    {
      Options = opts!;
    }

    if (reader.TryRead<WorkspaceState>("state", out var state))
    {
      State = state!;
    }

    if (reader.TryRead<WorkspaceStyle>("style", out var style))
    {
      Style = style!;
    }
  }

  public void Write(IWriter writer)
  {
    writer.WriteGuid("id", Id);

    // Empty parts are not written, and Read then keeps its defaults for them.
    if (!string.IsNullOrEmpty(Title))
    {
      writer.WriteString("title", Title);
    }

    writer.Write("lastEditor", LastEditor);

    if (RecentCodes.Any())
    {
      writer.Write("recent", RecentCodes);
    }

    if (Options != WorkspaceOptions.Empty)
    {
      writer.Write("options", Options);
    }

    if (State != WorkspaceState.Empty)
    {
      writer.Write("state", State);
    }

    if (Style != WorkspaceStyle.Empty)
    {
      writer.Write("style", Style);
    }
  }

  #endregion
}

internal class WorkspaceEditor : IEquatable<WorkspaceEditor>, ISerializable
{
  /// <summary>
  /// Guid.Empty stands for no editor. Write omits the id in that case, and Read leaves it Empty.
  /// </summary>
  public Guid Id { get; set; } = Guid.Empty;
  public DateTime TimeStamp { get; set; } = DateTime.UtcNow;

  [DataConstructor]
  public WorkspaceEditor()
  {
  }

  public WorkspaceEditor(Guid editorId)
  {
    Id = editorId;
  }

  #region IEquatable

  public bool Equals(WorkspaceEditor? other)
  {
    if (other is null)
    {
      return false;
    }

    return Id == other.Id;
  }

  #endregion

  #region Overrides

  public override bool Equals(object? obj) => Equals(obj as WorkspaceEditor);

  public override int GetHashCode()
  {
    return Id.GetHashCode();
  }

  #endregion

  #region Serialization

  public void Read(IReader reader)
  {
    if (reader.TryReadGuid("id", out var id))
    {
      Id = id;
    }

    // Unlike the id, the timestamp is read as a required value.
    TimeStamp = reader.ReadDateTime("timestamp");
  }

  public void Write(IWriter writer)
  {
    if (Id != Guid.Empty)
    {
      writer.WriteGuid("id", Id);
    }

    writer.WriteDateTime("timestamp", TimeStamp);
  }

  #endregion
}

internal class WorkspaceEditorWindow : ISerializable
{
  public static WorkspaceEditorWindow Empty { get; } = new();

  public Point Location { get; private set; } = Point.Empty;

  public Size Size { get; private set; } = Size.Empty;

  [DataConstructor]
  public WorkspaceEditorWindow()
  {
  }

  public WorkspaceEditorWindow(Point location, Size size)
  {
    // A zero size resets the location to Point.Empty.
    Location = size.IsZero ? Point.Empty : location;
    Size = size;
  }

  public WorkspaceEditorWindow(Eto.Forms.Form form)
  {
    var screen = form.Owner?.Screen ?? form.Screen;
    // The location is stored relative to the working area. For example, a form at (1930, 50) on a
    // screen whose working area starts at (1920, 0) is stored as (10, 50).
    Location = form.ClientSize.IsZero ?
      Point.Empty :
      form.Location - (Point)screen.WorkingArea.TopLeft;
    Size = form.ClientSize;
  }

  /// <summary>
  /// Adds back the working-area origin of the form's current screen. Returns Empty if no screen's
  /// working area contains the resulting point.
  /// </summary>
  public WorkspaceEditorWindow GetBoundedWindow(Eto.Forms.Form form)
  {
    var screen = form.Owner?.Screen ?? form.Screen;
    if (AdjustForDesktop(
      Location, screen, out var adjustedPoint, out var adjustedScreen))
    {
      return new WorkspaceEditorWindow(adjustedPoint, Size);
    }

    return Empty;
  }

  static bool AdjustForDesktop(Point location, Eto.Forms.Screen screen,
    out Point adjustedPoint, out Eto.Forms.Screen? adjustedScreen)
  {
    adjustedScreen = null;
    adjustedPoint = default;

    // For example, a stored (10, 50) on a working area starting at (1920, 0) becomes (1930, 50)
    // before the screen check.
    var apt = (Point)screen.WorkingArea.TopLeft + location;

    var curScreen = Eto.Forms.Screen.Screens.FirstOrDefault(s => s.WorkingArea.Contains(apt));
    if (curScreen is not null)
    {
      // If this location fits the current Eto display bounds.
      adjustedScreen = curScreen;
      adjustedPoint = apt;
      return true;
    }

    return false;
  }

  #region Equality

  public static bool operator !=(WorkspaceEditorWindow left, WorkspaceEditorWindow right) =>
    !(left == right);

  /// <summary>
  /// Two nulls count as equal, and a null left side is unequal to any instance.
  /// </summary>
  public static bool operator ==(WorkspaceEditorWindow left, WorkspaceEditorWindow right)
  {
    if (left is null)
    {
      if (right is null)
      {
        return true;
      }

      return false;
    }

    return left.Equals(right);
  }

  public bool Equals(WorkspaceEditorWindow? other)
  {
    if (other is null)
    {
      return false;
    }

    // Equality compares the location and size values directly.
    return Location == other.Location && Size == other.Size;
  }

  public override bool Equals(object? obj) => Equals(obj as WorkspaceEditorWindow);

  public override int GetHashCode()
  {
    // Combines the hashes with the 17/23 multiply-add pattern, so Location and Size both affect
    // the result.
    int hash = 17;
    hash = (hash * 23) + Location.GetHashCode();
    hash = (hash * 23) + Size.GetHashCode();
    return hash;
  }

  #endregion

  #region Serialization

  public void Read(IReader reader)
  {
    // The TryReadInt32 results are ignored, so the Point and Size are built from the out values
    // whether or not each key was found.
    reader.TryReadInt32("x", out var x);
    reader.TryReadInt32("y", out var y);
    Location = new Point(x, y);

    reader.TryReadInt32("width", out var width);
    reader.TryReadInt32("height", out var height);
    Size = new Size(width, height);
  }

  public void Write(IWriter writer)
  {
    // Empty values are left out, matching the Empty defaults that construction starts with.
    if (Location != Point.Empty)
    {
      writer.WriteInt32("x", Location.X);
      writer.WriteInt32("y", Location.Y);
    }

    if (Size != Size.Empty)
    {
      writer.WriteInt32("width", Size.Width);
      writer.WriteInt32("height", Size.Height);
    }
  }

  #endregion
}
