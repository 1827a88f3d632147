namespace RhinoCodeEditor.Resources;

/// <summary>
/// The editor's texts that are kept as resources, in the host's language.
/// </summary>
static class Strings
{
  public static string RCESolutionViewDialogTitle => "Language Status".Localize();
}
