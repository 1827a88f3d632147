using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// A drawable that takes its colours from the active theme: it repaints with them when the theme
/// changes.
/// </summary>
internal abstract class BaseDrawable : Drawable, IThemedControl
{
  public virtual void UpdateTheme() => Invalidate();

  protected override void OnLoad(EventArgs e)
  {
    base.OnLoad(e);
    UpdateTheme();
  }
}
