namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// A command that makes a code of one language, enabled once the editor has initialized.
/// </summary>
internal abstract class BaseCodeOfLangInitCommand : WithInitCommand
{
  public LanguageSpec LanguageSpec { get; }

  protected BaseCodeOfLangInitCommand(LanguageSpec spec) => LanguageSpec = spec;

  protected BaseCodeOfLangInitCommand(LanguageIdentity identity)
    : this(new LanguageSpec(identity.Taxon, identity.Version.ToString(2)))
  {
  }
}
