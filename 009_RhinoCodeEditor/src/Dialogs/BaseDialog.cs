using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Dialogs;

/// <summary>
/// Base of the editor's dialogs: owned by the window that opens them and painted in the active
/// theme. A dialog counts as canceled unless it closes through <see cref="Submit" />; Escape
/// cancels it.
/// </summary>
class BaseDialog : Dialog
{
  public BaseDialog(Window owner)
  {
    Owner = owner;
  }

  public bool Canceled { get; private set; } = true;

  public virtual void UpdateTheme()
  {
    BackgroundColor = ThemeRegistry.ActiveTheme?.FieldColor ?? BackgroundColor;
  }

  protected virtual void Submit()
  {
    Canceled = false;
    Close();
  }

  protected void Cancel()
  {
    Canceled = true;
    Close();
  }

  protected override void OnKeyDown(KeyEventArgs e)
  {
    base.OnKeyDown(e);
    if (e.Key == Keys.Escape)
    {
      e.Handled = true;
      Cancel();
    }
  }
}
