// Stands in for the scripting runtime's text-line language specifier: a storage holds codes of a language when one of its first lines matches a pattern.
using System.Linq;
using System.Text.RegularExpressions;

namespace Rhino.Runtime.Code.Languages
{
  public sealed class TextLineLanguageSpecifier : ILanguageSpecifier
  {
    public TextLineLanguageSpecifier(Regex pattern, LanguageSpec spec, int lineCount)
    {
      Pattern = pattern;
      Spec = spec;
      LineCount = lineCount;
    }

    public Regex Pattern { get; }
    public LanguageSpec Spec { get; }
    public int LineCount { get; }

    /// <summary>Whether one of the first lines of the text matches.</summary>
    public bool Matches(string text) => (text ?? string.Empty).Split('\n').Take(LineCount).Any(Pattern.IsMatch);
  }
}
