namespace RhinoCodeEditor.Extensions;

/// <summary>
/// What the native menu does for the focused control (select all) where no native menu does it.
/// </summary>
static class MacHelpers
{
  /// <summary>
  /// Selects all the text of the focused text control of the focused window.
  /// </summary>
  public static void MacSelectAll()
  {
    var focused = Application.Instance.Windows
      .Where(w => w.HasFocus)
      .SelectMany(w => w.Children)
      .FirstOrDefault(c => c.HasFocus);

    switch (focused)
    {
      case TextArea area:
        area.SelectAll();
        break;
      case TextBox box:
        box.SelectAll();
        break;
    }
  }
}
