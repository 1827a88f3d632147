/*
 * Maps line numbers in a rewritten syntax tree back to input lines, using the "line" annotations
 * that CSharpSyntaxPreProcessor.Visit attaches. Each lookup fills a dictionary of requested lines
 * that starts at 0, and GetLineNumbers then scans candidate nodes to fill it in. A value of 0
 * means no annotated node covered that line. Without a tree, a single line passes through
 * unchanged and a batch request returns an empty map.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Languages.Roslyn
{
	internal sealed class CSharpSyntaxLineConverter : TextPositionConverter
	{
		private readonly SyntaxTree _tree;

		private CSharpSyntaxLineConverter() { }
		public CSharpSyntaxLineConverter(SyntaxTree tree)
		{
			_tree = tree;
		}
		public override IDictionary<TextPosition, TextPosition> Convert(IEnumerable<TextPosition> positions)
		{
			var map = new Dictionary<TextPosition, TextPosition>();
			// Distinct lines are resolved in one pass. Positions whose line is missing from the
			// result are left out of the map, and a 0 result becomes TextPosition.None.
			var lines = Convert(positions.Select(p => p.LineNumber).Distinct());
			foreach (var position in positions)
			{
				if (lines.TryGetValue(position.LineNumber, out int line))
					map[position] = (line > 0) ? new TextPosition(line, position.ColumnNumber) : TextPosition.None;
			}
			return map;
		}
		public override TextPosition Convert(TextPosition position)
		{
			return new TextPosition(Convert(position.LineNumber));
		}

		public IDictionary<int, int> Convert(IEnumerable<int> linenumbers)
		{
			var map = new Dictionary<int, int>();
			if (_tree == null)
				return map;

			// Lines below the first valid line number are never looked up, so they never appear in
			// the result.
			foreach (int linenumber in linenumbers.Where(i => i >= TextPosition.Start.LineNumber))
				map[linenumber] = 0;
			if (map.Any())
				GetLineNumbers(ref map);
			return map;
		}
		public int Convert(int lineno)
		{
			if (_tree == null)
				return lineno;
			if (lineno < TextPosition.Start.LineNumber)
				return lineno;

			Dictionary<int, int> results = new Dictionary<int, int>() { { lineno, 0 } };
			GetLineNumbers(ref results);
			// The key is always present, so a line that no node covered comes back as 0 rather
			// than as the input line.
			if (results.TryGetValue(lineno, out int cslineno))
				return cslineno;
			return lineno;
		}
		private void GetLineNumbers(ref Dictionary<int, int> results)
		{
			// Nodes come in document order with parents before children, so a nested node covering
			// an already mapped line overwrites its parent's value. The scan stops once every
			// requested line is nonzero.
			foreach (SyntaxNode node in _tree.GetRoot()
				.DescendantNodes()
				.Where(n => n is UsingDirectiveSyntax
					|| n is StatementSyntax
					|| n is MemberDeclarationSyntax
					|| n is InvocationExpressionSyntax
					|| n is ParameterSyntax))
			{
				if (TryGetLineNumbers(node, ref results))
				{
					if (results.All(p => p.Value != 0))
						break;
				}
			}
		}
		private bool TryGetLineNumbers(SyntaxNode node, ref Dictionary<int, int> results)
		{
			SyntaxLineSpan span = CSharpSyntaxPreProcessor.GetSpanLineNumbers(node);
			// The scan covers the blank lines before the node, and at most one requested line is
			// mapped per node.
			for (int i = span.LeadingTriviaStart; i <= span.TrailingTriviaEnd; i++)
			{
				if (results.ContainsKey(i))
				{
					var annotation = node.GetAnnotations("line").FirstOrDefault();
					if (annotation != null)
					{
						int lineno = int.Parse(annotation.Data);
						results[i] = lineno + (i - span.StartLineNumber);
						return true;
					}
				}
			}
			return false;
		}
	}
}
