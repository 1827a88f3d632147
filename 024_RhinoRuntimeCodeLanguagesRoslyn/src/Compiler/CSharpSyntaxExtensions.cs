using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using System.Linq;

namespace Rhino.Runtime.Code.Languages.Roslyn.Compiler {
  /// <summary>Syntax related extensions</summary>
  internal static class CSharpSyntaxExtensions {
    /// <summary>Remove new line space trivia.</summary>
    /// <typeparam name="TNode">Node type.</typeparam>
    /// <param name="node">Node to remove new line trivia from.</param>
    public static TNode WithoutNewLineTrivia<TNode>(this TNode node) where TNode : SyntaxNode {
      // Only leading trivia changes; trailing trivia and comments are kept.
      var cleanleadingTriviaList = GetCleanLeadingTrivia(node);
      return node.WithLeadingTrivia(cleanleadingTriviaList).WithAdditionalAnnotations();
    }


    /// <summary>Get trivia list without end of line trivia.</summary>
    /// <param name="node">Node to get clean leading trivia list from.</param>
    public static SyntaxTriviaList GetCleanLeadingTrivia(this SyntaxNode node) {
      var originalTriviaList = node.GetLeadingTrivia();
      // Whitespace and comments stay; only line breaks are dropped, so two-line leading comments
      // may merge.
      return new SyntaxTriviaList(originalTriviaList.Where(t => !t.IsKind(SyntaxKind.EndOfLineTrivia)));
    }

  }

}
