namespace RhinoCodeEditor.Registry.Languages;

static class LanguageQueryExtensions
{
  /// <summary>
  /// The languages of the query whose codes can be run.
  /// </summary>
  public static LanguageRegistryEntryQuery WhereExecuteCapable(this LanguageRegistryEntryQuery query) =>
    query.WherePasses(l => l.Capabilities.CanExecute);
}
