using Eto.Forms;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// A text area that leaves the text as typed: no spell check, no text replacements.
/// </summary>
class PureTextArea : TextArea
{
  public PureTextArea()
  {
    SpellCheck = false;
    TextReplacements = TextReplacements.None;
  }
}
