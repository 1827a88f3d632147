using Eto.Forms;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Logger.Controls
{
  /// <summary>
  /// The log window's text: what the editor writes to it, to copy, save or clear.
  /// </summary>
  class LogConsole : Panel
  {
    readonly Terminal m_terminal = new Terminal();

    public LogConsole()
    {
      Content = m_terminal;
    }

    public string Text => m_terminal.Text;

    public void Write(string text) => m_terminal.WriteLine(text);

    public void CopyContents() => m_terminal.CopyText();

    public void SaveContents(string path) => File.WriteAllText(path, m_terminal.Text);

    public void ClearContents() => m_terminal.ClearText();

    public void UpdateTheme()
    {
      BackgroundColor = ThemeRegistry.ActiveTheme?.TerminalBackgroundColor ?? BackgroundColor;
      m_terminal.BackgroundColor = BackgroundColor;
    }
  }
}
