using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Forms;

/// <summary>
/// Base of the editor's windows (editor, debugger, profiler, log): an owned form painted in the
/// active theme. Styles holds the handlers the window applies to its own controls.
/// </summary>
abstract class BaseForm : Form
{
  protected Eto.DefaultStyleProvider Styles { get; } = new();

  protected BaseForm()
  {
  }

  protected BaseForm(Window owner)
  {
    Owner = owner;
  }

  /// <summary>
  /// Whether the title bar is drawn compact; a hint the platform may ignore.
  /// </summary>
  public bool CompactTitleBar { get; set; }

  public virtual void UpdateTheme()
  {
    BackgroundColor = ThemeRegistry.ActiveTheme?.FieldColor ?? BackgroundColor;
  }

  protected void SetClientSize(Size size)
  {
    ClientSize = size;
  }

  protected void SetSize(Size size, Size minimumSize)
  {
    MinimumSize = minimumSize;
    Size = new Size(Math.Max(size.Width, minimumSize.Width), Math.Max(size.Height, minimumSize.Height));
  }

  protected void SetClientSize(Size size, Size minimumSize)
  {
    MinimumSize = minimumSize;
    ClientSize = new Size(Math.Max(size.Width, minimumSize.Width), Math.Max(size.Height, minimumSize.Height));
  }
}
