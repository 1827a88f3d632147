/*
 * Rewrites a C# syntax tree and tags each node it visits with a "line" annotation holding the
 * node's start line in the input tree; CSharpSyntaxLineConverter later reads these annotations.
 * The overload that takes a console name also redirects Console.Write and Console.WriteLine in
 * top-level statements to that identifier. It also turns an Environment.Exit call that has
 * arguments into a thrown SystemExitException. The overload without a console name only annotates.
 * SyntaxLineSpan gives a node's 1-based line range, widened by the line feeds in its leading
 * trivia.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Languages.Roslyn
{
	internal readonly struct SyntaxLineSpan
	{
		private const char LINEFEED = '\n';
		public static int GetStartLineNumber(SyntaxNode node)
		{
			// Roslyn line positions are 0-based, hence the +1. The location covers the node's span
			// without its leading trivia.
			return node.GetLocation().GetLineSpan().StartLinePosition.Line + 1;
		}

		public int LeadingTriviaStart { get; }
		public int StartLineNumber { get; }
		public int EndLineNumber { get; }
		public int TrailingTriviaEnd { get; }

		public SyntaxLineSpan(SyntaxNode node)
		{
			var span = node.GetLocation().GetLineSpan();
			int lfCount = 0;
			if (node.HasLeadingTrivia)
			{
				var trivia = node.GetLeadingTrivia();
				lfCount = trivia.ToFullString().Count(c => c == LINEFEED);
			}
			StartLineNumber = span.StartLinePosition.Line + 1;
			LeadingTriviaStart = StartLineNumber - lfCount;

			if (node.HasLeadingTrivia)
			{
				var trivia = node.GetLeadingTrivia();
				lfCount = trivia.ToFullString().Count(c => c == LINEFEED);
			}
			EndLineNumber = span.EndLinePosition.Line + 1;
			// The same count, taken again from the leading trivia, is added here, so the example
			// above gives TrailingTriviaEnd 14.
			TrailingTriviaEnd = EndLineNumber + lfCount;
		}
	}
	internal sealed class CSharpSyntaxPreProcessor : CSharpSyntaxRewriter
	{
		/// <summary>
		/// This field is set only by the redirecting constructor, which is why the ! dereference
		/// happens only when _isRedirectingConsole is true.
		/// </summary>
		private readonly string? _console;
		private readonly bool _isRedirectingConsole;
		/// <summary>
		/// This flag is true while a top-level statement is being visited, so member accesses
		/// outside top-level statements are never redirected.
		/// </summary>
		private bool _parsingGlobalStatement;

		public static SyntaxTree ProcessTree(SyntaxTree tree, string consoleName)
		{
			var visitor = new CSharpSyntaxPreProcessor(consoleName);
			// The rewritten root becomes a new tree with an empty path, so its own positions no
			// longer match the input. Only the line annotations keep the input lines.
			return SyntaxFactory.SyntaxTree(visitor.Visit(tree.GetRoot()), path: "");
		}
		public static SyntaxNode ProcessTree(SyntaxTree tree)
		{
			var visitor = new CSharpSyntaxPreProcessor();
			return visitor.Visit(tree.GetRoot());
		}

		private CSharpSyntaxPreProcessor() : base()
		{

		}
		private CSharpSyntaxPreProcessor(string consoleName) : base(false)
		{
			_console = consoleName;
			_isRedirectingConsole = true;
		}

		public override SyntaxNode? Visit(SyntaxNode? node)
		{
			if (node is null)
				return node;
			// Annotations are taken before base.Visit, because after rewriting, the node's
			// position no longer reflects the input text.
			var annotations = CreateAnnotations(node);
			node = base.Visit(node);
			return node.WithAdditionalAnnotations(annotations);
		}
		public override SyntaxNode? VisitGlobalStatement(GlobalStatementSyntax node)
		{
			_parsingGlobalStatement = true;
			var result = base.VisitGlobalStatement(node);
			_parsingGlobalStatement = false;
			return result;
		}
		public override SyntaxNode? VisitMemberAccessExpression(MemberAccessExpressionSyntax node)
		{
			if (_isRedirectingConsole && _parsingGlobalStatement && node.IsKind(SyntaxKind.SimpleMemberAccessExpression))
			{
				if (node.Expression is IdentifierNameSyntax ies)
				{
					string expression = ies.ToString();
					string member = node.Name.ToString();
					switch (expression)
					{
						case "Console":
							// Only the qualifier is swapped, and the name and trivia are kept. For
							// example, Console.WriteLine(x) becomes the console name followed by
							// .WriteLine(x).
							if (member == "WriteLine" || member == "Write")
							{
								return SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression,
											   SyntaxFactory.IdentifierName(_console!),
											   node.Name
											   )
											.WithLeadingTrivia(node.GetLeadingTrivia())
											.WithTrailingTrivia(node.GetTrailingTrivia());
							}
							break;
						case "Environment":
							if (member == "Exit")
							{
								// ies.Parent is this member access, and its parent is the
								// invocation whose argument list is checked. Exit with no
								// arguments is left unchanged.
								var exitArguments = ies.Parent!.Parent!.ChildNodes().OfType<ArgumentListSyntax>().FirstOrDefault();
								if (exitArguments is not null && exitArguments.ChildNodes().Any())
								{
									// The member access is replaced by a throw expression that
									// creates the fully qualified SystemExitException with no
									// constructor arguments, so no using directive is needed.
									return SyntaxFactory.ThrowExpression(
										SyntaxFactory.ObjectCreationExpression(
											SyntaxFactory.QualifiedName(
												SyntaxFactory.QualifiedName(
													SyntaxFactory.QualifiedName(
														SyntaxFactory.QualifiedName(
															SyntaxFactory.IdentifierName("Rhino"),
															SyntaxFactory.IdentifierName("Runtime")),
														SyntaxFactory.IdentifierName("Code")),
													SyntaxFactory.IdentifierName("Execution")),
												SyntaxFactory.IdentifierName("SystemExitException"))))
											.NormalizeWhitespace()
											.WithLeadingTrivia(node.GetLeadingTrivia())
											.WithTrailingTrivia(node.GetTrailingTrivia());
								}
							}
							break;
					}
				}
				// Matching member accesses that are not rewritten are visited normally,
				// including their children.
				return base.VisitMemberAccessExpression(node);

			}
			return base.VisitMemberAccessExpression(node);
		}
		#region Process candidate nodes

		private static IEnumerable<SyntaxAnnotation> CreateAnnotations(SyntaxNode node)
		{
			// The data is the start line as text, which the line converter parses back with
			// int.Parse.
			return new List<SyntaxAnnotation>() { new SyntaxAnnotation("line", GetLineNumber(node).ToString()) };
		}
		public static int GetLineNumber(SyntaxNode node)
		{
			return SyntaxLineSpan.GetStartLineNumber(node);
		}
		public static SyntaxLineSpan GetSpanLineNumbers(SyntaxNode node)
		{
			return new SyntaxLineSpan(node);
		}

		#endregion
	}
}
