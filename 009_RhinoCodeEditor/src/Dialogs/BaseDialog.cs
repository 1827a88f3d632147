using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Dialogs;

/// <summary>
/// Base of the editor's dialogs: owned by the window that opens them and painted in the active
/// theme.
/// </summary>
class BaseDialog : Dialog
{
  public BaseDialog(Window owner)
  {
    Owner = owner;
  }

  public virtual void UpdateTheme()
  {
    BackgroundColor = ThemeRegistry.ActiveTheme?.FieldColor ?? BackgroundColor;
  }
}
