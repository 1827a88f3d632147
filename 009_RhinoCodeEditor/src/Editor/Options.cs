namespace RhinoCodeEditor.Editor;

/// <summary>
/// The editor options every editor shares: code editor options for all languages, and the ones a
/// language overrides. Stored with the editor configs.
/// </summary>
sealed class Options
{
  public EditorOptions EditorOptions { get; set; } = new EditorOptions();

  public List<LanguageOptions> Languages { get; set; } = new List<LanguageOptions>();

  /// <summary>
  /// The options set for the language; a language with none gets the shared editor options.
  /// </summary>
  public LanguageOptions GetLanguageOptions(LanguageSpec spec) =>
    Languages.LastOrDefault(l => l.LanguageSpec.Matches(spec)) ??
    new LanguageOptions(spec) { EditorOptions = EditorOptions };

  public void SetLanguageOptions(LanguageOptions options)
  {
    ClearLanguageOptions(options.LanguageSpec);
    Languages.Add(options);
  }

  public void ClearLanguageOptions(LanguageSpec spec) =>
    Languages.RemoveAll(l => l.LanguageSpec.Equals(spec));
}

/// <summary>
/// Code editor options of one language.
/// </summary>
sealed class LanguageOptions
{
  public LanguageSpec LanguageSpec { get; }

  public EditorOptions EditorOptions { get; set; } = new EditorOptions();

  public LanguageOptions(LanguageSpec languageSpec) => LanguageSpec = languageSpec;
}
