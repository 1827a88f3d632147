namespace RhinoCodeEditor;

static class LocalizeExtensions
{
  /// <summary>
  /// The text in the host's language.
  /// </summary>
  public static string Localize(this string english) => Rhino.UI.LOC.STR(english);
}
