// Stands in for the editor's C# completion provider CSharpCompletionProvider.CompletionProvider: completions and signature help from Roslyn's semantic model.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace CSharpCompletionProvider
{
  public class CompletionProvider
  {
    readonly List<MetadataReference> m_references;
    readonly string m_usings;

    CompletionProvider(IEnumerable<string> namespaces, IEnumerable<string> assemblies)
    {
      m_references = assemblies.Distinct().Select(a => (MetadataReference)MetadataReference.CreateFromFile(a)).ToList();
      m_usings = string.Concat(namespaces.Select(n => "using " + n + ";"));
    }

    /// <summary>Nothing to prepare: the compilation is made for each request.</summary>
    public static void Init()
    {
    }

    public static CompletionProvider Create(string[] namespaces, IEnumerable<string> assemblies) => new CompletionProvider(namespaces, assemblies);

    /// <summary>The code with the provider's usings in front (on the same line, so positions shift by their length only).</summary>
    SemanticModel Model(string code, out SyntaxTree tree)
    {
      tree = CSharpSyntaxTree.ParseText(m_usings + code);
      return CSharpCompilation.Create("Completion", new[] { tree }, m_references).GetSemanticModel(tree);
    }

    /// <summary>After a '.', the members of what stands before it; otherwise every name in scope.</summary>
    public Task<List<string>> GetCompletion(string code, int position, char trigger)
    {
      int at = m_usings.Length + position;
      var model = Model(code, out var tree);
      IEnumerable<ISymbol> symbols;
      var token = tree.GetRoot().FindToken(System.Math.Max(0, at - 1));
      if (trigger == '.' && token.Parent is MemberAccessExpressionSyntax access)
      {
        var info = model.GetSymbolInfo(access.Expression).Symbol;
        var type = info as INamespaceOrTypeSymbol ?? model.GetTypeInfo(access.Expression).Type;
        symbols = type == null ? Enumerable.Empty<ISymbol>() : model.LookupSymbols(at, type);
      }
      else
        symbols = model.LookupSymbols(at);
      return Task.FromResult(symbols.Select(s => s.Name).Where(n => n.Length > 0).Distinct().OrderBy(n => n).ToList());
    }

    /// <summary>
    /// The overloads of the call around the position: the active overload (0), the active parameter (commas before the position)
    /// and each overload's index, text, documentation and (name, type) parameters.
    /// </summary>
    public Task<(int, int, IList<(int, string, string, IList<(string, string)>)>)> ProvideSignatureHelp(string code, int position)
    {
      int at = m_usings.Length + position;
      var model = Model(code, out var tree);
      var call = tree.GetRoot().FindToken(System.Math.Max(0, at - 1)).Parent?.AncestorsAndSelf().OfType<InvocationExpressionSyntax>().FirstOrDefault();
      var signatures = new List<(int, string, string, IList<(string, string)>)>();
      if (call == null)
        return Task.FromResult((0, 0, (IList<(int, string, string, IList<(string, string)>)>)signatures));
      int parameter = call.ArgumentList.Arguments.GetSeparators().Count(s => s.SpanStart < at);
      var methods = model.GetMemberGroup(call.Expression).OfType<IMethodSymbol>().ToList();
      for (int i = 0; i < methods.Count; i++)
        signatures.Add((i, methods[i].ToDisplayString(), methods[i].GetDocumentationCommentXml() ?? string.Empty,
          methods[i].Parameters.Select(p => (p.Name, p.Type.ToDisplayString())).ToList()));
      return Task.FromResult((0, parameter, (IList<(int, string, string, IList<(string, string)>)>)signatures));
    }
  }
}
