namespace RhinoCodeEditor.Editor;

/// <summary>
/// How a code is added to the editor: by default after the active tab, recorded as recent,
/// writable and unlocked.
/// </summary>
sealed class AddOptions
{
  public static AddOptions Default => new();

  public bool AddAfterActive { get; set; } = true;

  public bool AddToRecent { get; set; } = true;

  public bool AddAsReadOnly { get; set; }

  public bool AddAsLocked { get; set; }
}
