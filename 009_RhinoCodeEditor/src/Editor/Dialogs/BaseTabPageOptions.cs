using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Dialogs;

/// <summary>
/// A page of the options dialog: it applies its values when the dialog is confirmed and puts them
/// back to their defaults on request.
/// </summary>
abstract class BaseTabPageOptions : TabPage
{
    public virtual void UpdateStyle(RCE rce)
    {
        BackgroundColor = ThemeRegistry.ActiveTheme?.FieldColor ?? BackgroundColor;
    }

    public abstract void UpdateOptions();

    public abstract void ResetOptions();
}
