namespace RhinoCodeEditor.Extensions;

static class FormExtensions
{
  /// <summary>
  /// The platform's command key: Command on macOS, Control elsewhere.
  /// </summary>
  public static Keys Modifier => Keys.Application;
}
