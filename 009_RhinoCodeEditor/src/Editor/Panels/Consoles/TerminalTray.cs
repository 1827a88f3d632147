using RhinoCodeEditor.Controls;

namespace RhinoCodeEditor.Editor.Panels.Consoles;

/// <summary>
/// The console's terminal: the text a run writes, cleared when a new run starts.
/// </summary>
internal sealed class TerminalTray : BaseConsoleTray
{
  private readonly RhinoCodeEditor.Controls.Terminal _terminal = new();

  public TerminalTray(RCE rce) : base("Terminal")
  {
    m_container.Content = _terminal;
  }

  public override ConsoleTray TrayType => ConsoleTray.Terminal;

  public override bool HasContent => _terminal.HasText;

  public override void ClearContents()
  {
    _terminal.ClearText();
    ContentUpdated();
  }

  public void Write(string text)
  {
    _terminal.Write(text);
    ContentUpdated();
  }

  public void WriteError(string text)
  {
    _terminal.WriteError(text);
    ContentUpdated();
  }

  /// <summary>
  /// Clears what the terminal shows before a run writes into it.
  /// </summary>
  public void ClearView() => ClearContents();
}
