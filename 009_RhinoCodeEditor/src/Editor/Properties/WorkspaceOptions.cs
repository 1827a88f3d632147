/*
 * Holds the twelve layout and run switches that one workspace stores. By default every panel
 * shows, the compact and run switches are off, and 10 recent files are kept. Write always puts
 * every key, while Read changes only the keys it finds, so options read from a partial record keep
 * their current values. Equality and hashing cover all twelve values.
 */
using Rhino.Runtime.Code.Serialization;

namespace RhinoCodeEditor.Editor.Properties;

/// <summary>
/// The editor options a workspace keeps: which trays show, how compact they are, and how codes
/// run. Code editor options (line numbers, completion, ...) are shared by all workspaces (RCE's
/// SharedOptions).
/// </summary>
internal class WorkspaceOptions : IEquatable<WorkspaceOptions>, ISerializable
{
  /// <summary>
  /// A single shared instance built with the defaults; its setters are public, so a change made to
  /// it is seen by every holder of it.
  /// </summary>
  public static WorkspaceOptions Empty { get; } = new();

  public bool ShowBrowser { get; set; } = true;
  public bool ShowConsole { get; set; } = true;
  public bool ShowDashboard { get; set; } = true;
  public bool CompactDashboard { get; set; }
  public bool CompactTabs { get; set; }
  public bool CompactBrowser { get; set; }
  public bool CompactConsole { get; set; }
  public bool AutoOpenExternEditors { get; set; }
  public bool MinimizeOnExecute { get; set; }
  public bool RecordUndoOnExecute { get; set; }
  public bool CaptureOutputLineByLine { get; set; }
  public int MaxRecentFiles { get; set; } = 10;

  [DataConstructor]
  public WorkspaceOptions()
  {
  }

  /// <summary>
  /// Defined through == so the two operators never disagree.
  /// </summary>
  public static bool operator !=(WorkspaceOptions? left, WorkspaceOptions? right) => !(left == right);

  /// <summary>
  /// A null left side equals only a null right side; a null right side with a non-null left side
  /// gives false through Equals.
  /// </summary>
  public static bool operator ==(WorkspaceOptions? left, WorkspaceOptions? right) =>
    left is null ? right is null : left.Equals(right);

  /// <summary>
  /// Compares the combined hash of all twelve values rather than comparing each value on its own.
  /// </summary>
  public bool Equals(WorkspaceOptions? other) =>
    other is not null && GetHashCode() == other.GetHashCode();

  public override bool Equals(object? obj) => Equals(obj as WorkspaceOptions);

  /// <summary>
  /// Packs the seven layout switches, plus the five run values as a nested tuple, into one value
  /// tuple, so a change to any of the twelve changes what is hashed.
  /// </summary>
  public override int GetHashCode() =>
    (ShowBrowser, ShowConsole, ShowDashboard, CompactDashboard, CompactTabs, CompactBrowser, CompactConsole,
     (AutoOpenExternEditors, MinimizeOnExecute, RecordUndoOnExecute, CaptureOutputLineByLine, MaxRecentFiles)).GetHashCode();

  /// <summary>
  /// A key missing from the reader leaves its property as it is; for example, a record without
  /// showConsole that is read into a new instance keeps ShowConsole true.
  /// </summary>
  public void Read(IReader reader)
  {
    ShowBrowser = Read(reader, "showBrowser", ShowBrowser);
    ShowConsole = Read(reader, "showConsole", ShowConsole);
    ShowDashboard = Read(reader, "showDashboard", ShowDashboard);
    CompactDashboard = Read(reader, "compactDashboard", CompactDashboard);
    CompactTabs = Read(reader, "compactTabs", CompactTabs);
    CompactBrowser = Read(reader, "compactBrowser", CompactBrowser);
    CompactConsole = Read(reader, "compactConsole", CompactConsole);
    AutoOpenExternEditors = Read(reader, "autoOpenExternEditors", AutoOpenExternEditors);
    MinimizeOnExecute = Read(reader, "minimizeOnExecute", MinimizeOnExecute);
    RecordUndoOnExecute = Read(reader, "recordUndoOnExecute", RecordUndoOnExecute);
    CaptureOutputLineByLine = Read(reader, "captureOutputLineByLine", CaptureOutputLineByLine);
    // When maxRecentFiles cannot be read as an integer, the current count stays, which is 10 on a
    // new instance.
    if (reader.TryReadInt32("maxRecentFiles", out var max))
      MaxRecentFiles = max;
  }

  /// <summary>
  /// Writes every key whatever its value, so a Read of this output sets all twelve properties.
  /// </summary>
  public void Write(IWriter writer)
  {
    writer.Write("showBrowser", ShowBrowser);
    writer.Write("showConsole", ShowConsole);
    writer.Write("showDashboard", ShowDashboard);
    writer.Write("compactDashboard", CompactDashboard);
    writer.Write("compactTabs", CompactTabs);
    writer.Write("compactBrowser", CompactBrowser);
    writer.Write("compactConsole", CompactConsole);
    writer.Write("autoOpenExternEditors", AutoOpenExternEditors);
    writer.Write("minimizeOnExecute", MinimizeOnExecute);
    writer.Write("recordUndoOnExecute", RecordUndoOnExecute);
    writer.Write("captureOutputLineByLine", CaptureOutputLineByLine);
    writer.WriteInt32("maxRecentFiles", MaxRecentFiles);
  }

  /// <summary>
  /// Returns the stored value when the key reads as a bool, else the fallback passed in, which Read
  /// supplies as the property's current value.
  /// </summary>
  private static bool Read(IReader reader, string key, bool value) =>
    reader.TryRead<bool>(key, out var read) ? read : value;
}
