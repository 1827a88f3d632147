using Eto.Forms;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// A text box drawn without its border, so it sits flat in the tray it pads into (the editor's
/// search boxes derive from it).
/// </summary>
internal class FlatTextBox_Padded : TextBox
{
    public FlatTextBox_Padded()
    {
        ShowBorder = false;
    }

    /// <summary>The room the tray leaves around the box's text.</summary>
    public Eto.Drawing.Padding Padding { get; set; }
}
