/*
 * Removes end-of-line trivia from a node's leading trivia and keeps all other leading trivia, so a
 * rewritten node does not carry blank lines before it.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using System;
using System.Linq;

namespace Rhino.Runtime.Code.Languages.Roslyn
{
	internal static class CSharpSyntaxExtensions
	{
		public static TNode WithoutNewLineTrivia<TNode>(this TNode node) where TNode : SyntaxNode
		{
			return node.WithLeadingTrivia(node.GetCleanLeadingTrivia()).WithAdditionalAnnotations(Array.Empty<SyntaxAnnotation>());
		}
		public static SyntaxTriviaList GetCleanLeadingTrivia(this SyntaxNode node)
		{
			return new SyntaxTriviaList(node.GetLeadingTrivia().Where(t => !t.IsKind(SyntaxKind.EndOfLineTrivia)));
		}
	}
}
