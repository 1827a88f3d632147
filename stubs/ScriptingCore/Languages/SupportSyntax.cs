// Stands in for the scripting runtime's language syntax facts a language support gives: its reserved keywords and whether a name is a valid identifier (C# and Visual Basic from Roslyn's syntax facts, Python from its keyword list).
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CS = Microsoft.CodeAnalysis.CSharp;
using VB = Microsoft.CodeAnalysis.VisualBasic;

namespace Rhino.Runtime.Code.Languages
{
  public sealed class SupportSyntax
  {
    static readonly string[] s_pythonKeywords =
    {
      "False", "None", "True", "and", "as", "assert", "async", "await", "break", "class", "continue", "def", "del", "elif", "else", "except",
      "finally", "for", "from", "global", "if", "import", "in", "is", "lambda", "nonlocal", "not", "or", "pass", "raise", "return", "try",
      "while", "with", "yield", "exec", "print",
    };

    static readonly Regex s_identifier = new Regex(@"^[^\W\d]\w*$");

    readonly LanguageSpec m_spec;

    SupportSyntax(LanguageSpec spec, IEnumerable<string> keywords)
    {
      m_spec = spec;
      Keywords = new HashSet<string>(keywords);
    }

    /// <summary>The language's reserved words.</summary>
    public ISet<string> Keywords { get; }

    /// <summary>Whether the name can name a script parameter (an identifier that is no keyword).</summary>
    public bool IsValidParam(string name)
    {
      if (string.IsNullOrEmpty(name) || Keywords.Contains(name))
        return false;
      if (LanguageSpec.CSharp.Matches(m_spec))
        return CS.SyntaxFacts.IsValidIdentifier(name);
      if (LanguageSpec.VisualBasic.Matches(m_spec))
        return VB.SyntaxFacts.IsValidIdentifier(name);
      return s_identifier.IsMatch(name);
    }

    /// <summary>The syntax of the registered language the support belongs to.</summary>
    internal static SupportSyntax Of(ISupport support)
    {
      var spec = RhinoCode.Languages.QueryRegistered().FirstOrDefault(l => ReferenceEquals(l.Support, support))?.Id ?? LanguageSpec.Any;
      if (LanguageSpec.CSharp.Matches(spec))
        return new SupportSyntax(spec, CS.SyntaxFacts.GetKeywordKinds().Concat(CS.SyntaxFacts.GetContextualKeywordKinds()).Where(k => CS.SyntaxFacts.IsReservedKeyword(k)).Select(CS.SyntaxFacts.GetText));
      if (LanguageSpec.VisualBasic.Matches(spec))
        return new SupportSyntax(spec, VB.SyntaxFacts.GetReservedKeywordKinds().Select(VB.SyntaxFacts.GetText));
      if (LanguageSpec.Python.Matches(spec))
        return new SupportSyntax(spec, s_pythonKeywords);
      return new SupportSyntax(spec, Enumerable.Empty<string>());
    }
  }

  public static class SupportSyntaxExtensions
  {
    extension(ISupport support)
    {
      public SupportSyntax Syntax => SupportSyntax.Of(support);
    }
  }
}
