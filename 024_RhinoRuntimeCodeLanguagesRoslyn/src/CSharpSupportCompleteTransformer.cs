/*
 * Rewrites C# text so that completion after a dot can see auto-declared script parameters. Only
 * when the character before the caret is a dot, the text is reparsed and rebuilt as its using
 * directives, then one `Type name = default;` statement per auto-declared parameter, then the
 * original global statements. The caret is shifted down by one line per inserted declaration when
 * it lies past the using block. Top-level members other than usings and global statements are not
 * carried over.
 */
using System;
using System.Linq;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages.Roslyn;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Languages.Roslyn
{
  internal sealed class CSharpSupportCompleteTransformer : ISupportCompleteTransformer
  {
    #region Properties

    /// <summary>
    /// Supplies the language version used to reparse the text.
    /// </summary>
    public CSharpCode Code { get; }

    #endregion

    #region Constructors

    public CSharpSupportCompleteTransformer(CSharpCode code)
    {
      Code = code;
    }

    #endregion

    const char DOT = '.';

    public bool Transform(ICode code, string text, int position, CompleteOptions options, out string xformedText, out int xformedPosition)
    {
      xformedText = null;
      xformedPosition = 0;

      // Clamped so that position 0 reads the first character instead of index -1.
      var prevCharIdx = position == 0 ? 0 : position - 1;
      if (text.TryGetCharacter(prevCharIdx, out char c) && c == DOT
            && text.TryGetPosition(prevCharIdx, out TextPosition usrPosition))
      {
        var parseOptions = CSharpParseOptions.Default.WithLanguageVersion(Code.LanguageVersion);
        SyntaxNode tree = CSharpSyntaxTree.ParseText(text, parseOptions, encoding: System.Text.Encoding.UTF8).GetRoot();
        var syntaxList = tree.ChildNodes().ToArray();

        // create a new tree that has all the same using directives,
        // followed by the auto-declared parameters and the global statements
        var tempTree = SyntaxFactory.CompilationUnit().AddUsings(syntaxList.OfType<UsingDirectiveSyntax>().ToArray());
        // Text of the usings-only tree, used only to measure how far the using block reaches.
        xformedText = CSharpSyntaxTree.Create(tempTree).ToString();

        // A caret past the using block sits where declarations get inserted and must be shifted; a
        // caret inside the usings keeps its offset.
        bool wasRealPosition = position > xformedText.Length;

        var memListChunk = new System.Collections.Generic.List<MemberDeclarationSyntax>();

        foreach (Param param in code.Inputs)
        {
          if (param.AutoDeclare)
          {
            // Strict parameters are declared with their full type name, others as object.
            string fn = param.IsStrict ? param.ValueType.FullName : "object";
            memListChunk.Add(SyntaxFactory.GlobalStatement(SyntaxFactory.ParseStatement(fn + " " + param.Name + " = default;\n", options: null,
                consumeFullText: true)));
          }
        }

        // Except skips parameters that are both input and output, so none is declared twice.
        foreach (Param param in code.Outputs.Except(code.Inputs))
        {
          if (param.AutoDeclare)
          {
            string fn = param.IsStrict ? param.ValueType.FullName : "object";
            memListChunk.Add(SyntaxFactory.GlobalStatement(SyntaxFactory.ParseStatement(fn + " " + param.Name + " = default;\n", options: null,
                consumeFullText: true)));
          }
        }

        // Each declaration ends in a newline, so this count equals the lines inserted before the
        // body.
        int addonLength = memListChunk.Count;
        memListChunk.AddRange(syntaxList.OfType<GlobalStatementSyntax>().ToArray());

        tempTree = tempTree.AddMembers(memListChunk.ToArray());

        xformedText = CSharpSyntaxTree.Create(tempTree).ToString();

        if (wasRealPosition)
        {
          if (xformedText.TryGetIndex(new TextPosition(usrPosition.LineNumber + addonLength, usrPosition.ColumnNumber), out int index))
          {
            // usrPosition is the dot itself, so adding one puts the caret just after it.
            xformedPosition = position == 0 ? index : index + 1;
            return true;
          }
        }
        else
        {
          xformedPosition = position;
          return true;
        }
      }

      return false;
    }
  }
}
