using Rhino.Runtime.Code.Languages;

namespace RhinoCodeEditor.Dialogs;

/// <summary>
/// Writes language status lines into a text area, one "language: message" line each. It starts
/// the area empty; lines may come from any thread and are added on the UI thread.
/// </summary>
sealed class TextBoxLogger : ILanguageStatusLogger
{
  private readonly TextArea _textBox;

  public TextBoxLogger(TextArea textBox)
  {
    _textBox = textBox;
    _textBox.Text = string.Empty;
  }

  public void Log(ILanguage language, string message)
  {
    string line = $"{language.Id.GetTitle()}: {message}";
    Application.Instance.AsyncInvoke(() => _textBox.Append(line + Environment.NewLine, true));
  }
}
