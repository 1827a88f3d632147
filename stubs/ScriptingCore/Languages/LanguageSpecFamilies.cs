// Stands in for the scripting runtime's specs of the text language families (Markdown, JSON, YAML, INI, plain text, git dotfiles).
namespace Rhino.Runtime.Code.Languages
{
  public partial class LanguageSpec
  {
    public static LanguageSpec Markdown { get; } = new LanguageSpec("*.*.markdown");
    public static LanguageSpec JSON { get; } = new LanguageSpec("*.*.json");
    public static LanguageSpec Yaml { get; } = new LanguageSpec("*.*.yaml");
    public static LanguageSpec Ini { get; } = new LanguageSpec("*.*.ini");
    public static LanguageSpec PlainText { get; } = new LanguageSpec("*.*.text");
    public static LanguageSpec GitDotFile { get; } = new LanguageSpec("*.*.gitdotfile");
  }
}
