using RhinoCodeEditor.Controls;

namespace RhinoCodeEditor.Editor.Panels.Consoles;

/// <summary>
/// A tray of the console panel: a headered panel whose header shows its title, restyled with the
/// editor's theme.
/// </summary>
internal abstract class BaseConsoleTray : HeaderedPanel, IStyledControl
{
  protected BaseConsoleTray(string header) : base(header) { }

  public abstract ConsoleTray TrayType { get; }

  public abstract bool HasContent { get; }

  public string Title
  {
    get => HeaderText;
    set => HeaderText = value;
  }

  public virtual StyleScope StyleScope => StyleScope.Theme;

  public virtual void UpdateStyle(RCE rce) => UpdateTheme();

  public abstract void ClearContents();

  /// <summary>
  /// Raised when the tray's content was added to or cleared.
  /// </summary>
  public event EventHandler ContentChanged;

  protected void ContentUpdated() => ContentChanged?.Invoke(this, EventArgs.Empty);
}
