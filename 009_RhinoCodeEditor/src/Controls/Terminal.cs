/*
 * Collects run output in a read-only, unwrapped text area by appending to its whole text, and
 * raises events when error text is added or the text is cleared. The font a caller sets is kept as
 * a base, and the zoom scales a copy of that base, so zooming never compounds on an already scaled
 * font.
 */
using Eto.Drawing;
using Eto.Forms;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// A read-only text area that output and error text are appended to; a right click raises
/// ContextMenu and the zoom scales the font it was given.
/// </summary>
sealed class Terminal : PureTextArea, ITerminal
{
  private Font _baseFont;
  private float _zoom = 1f;

  public Terminal()
  {
    ReadOnly = true;
    Wrap = false;
    // Starts the base from the area's own font, so a zoom set before any Font assignment still has
    // a font to scale.
    _baseFont = Font;
  }

  public bool HasText => !string.IsNullOrEmpty(Text);

  public new Font Font
  {
    get => base.Font;
    set
    {
      _baseFont = value;
      ApplyZoom();
    }
  }

  public float Zoom
  {
    get => _zoom;
    set
    {
      _zoom = value;
      ApplyZoom();
    }
  }

  public event EventHandler<MouseEventArgs> ContextMenu;

  public event TerminalEventHandler ErrorTextAdded;

  public event TerminalEventHandler TextCleared;

  public void Write(string text) => Text += text;

  public void WriteError(string text)
  {
    Text += text;
    ErrorTextAdded?.Invoke(this);
  }

  public void WriteLine(string text) => Text += text + Environment.NewLine;

  public void CopyText() => new Clipboard().Text = Text;

  public void ClearText()
  {
    Text = string.Empty;
    TextCleared?.Invoke(this);
  }

  protected override void OnMouseDown(MouseEventArgs e)
  {
    base.OnMouseDown(e);
    if (e.Buttons == MouseButtons.Alternate)
      ContextMenu?.Invoke(this, e);
  }

  private void ApplyZoom()
  {
    // For example, a 10pt base at zoom 1.5 shows 15pt; setting the zoom back to 1 restores the
    // base font object itself.
    if (_baseFont is not null)
      base.Font = _zoom == 1f ? _baseFont : new Font(_baseFont.Family, _baseFont.Size * _zoom, _baseFont.FontStyle);
  }
}
