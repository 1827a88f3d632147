namespace RhinoCodeEditor.Dialogs;

/// <summary>
/// Which language status queries a status report shows.
/// </summary>
enum LanguageStatusPanelFilter
{
  /// <summary>
  /// Every query a language is waiting on an answer to.
  /// </summary>
  Any,
}
