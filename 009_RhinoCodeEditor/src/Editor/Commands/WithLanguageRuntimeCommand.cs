namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Commands on a language runtime: usable when the editor is ready and not embedded.
/// </summary>
abstract class WithLanguageRuntimeCommand : WithEditorReadyNotEmbeddedCommand
{
  public override StateScope StateScope { get; protected set; } =
    StateScope.CurrentStateChange |
    StateScope.LanguagesReadyChanged;
}
