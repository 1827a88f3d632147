// Stands in for the editor's C# completion provider CSharpCompletionProvider.CompletionProvider: completions, signature help and hover from Roslyn's semantic model.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace CSharpCompletionProvider
{
  /// <summary>An entry of a completion list: its label and kind, and its documentation once resolved.</summary>
  public class CompletionItem
  {
    public string Label { get; set; }
    public string Kind { get; set; }
    public string Documentation { get; set; }
  }

  public class CompletionProvider
  {
    readonly List<MetadataReference> m_references;
    readonly string m_usings;

    CompletionProvider(IEnumerable<string> namespaces, IEnumerable<string> assemblies)
    {
      m_references = assemblies.Distinct().Select(a => (MetadataReference)MetadataReference.CreateFromFile(a)).ToList();
      m_usings = string.Concat(namespaces.Select(n => "using " + n + ";"));
    }

    /// <summary>The assemblies and namespaces a code completes against unless it is given others.</summary>
    public static Assembly[] DefaultAssemblies { get; } = { typeof(object).Assembly, typeof(Enumerable).Assembly, typeof(System.Uri).Assembly };
    public static string[] DefaultUsings { get; } = { "System", "System.Collections.Generic", "System.Linq" };

    /// <summary>The characters that open the completion list.</summary>
    public static List<char> CompletionProviderTriggers2 { get; } = new List<char> { '.' };

    /// <summary>There are no snippets here, so this changes no list.</summary>
    public bool ReturnSnippetsAsKeywords { get; set; }

    /// <summary>Nothing to prepare: the compilation is made for each request.</summary>
    public static void Init()
    {
    }

    public static CompletionProvider Create(string[] namespaces, IEnumerable<string> assemblies) => new CompletionProvider(namespaces, assemblies);

    /// <summary>The editor's form; it passes no state, and the external completion window is drawing only.</summary>
    public static CompletionProvider Create(string[] namespaces, IEnumerable<string> assemblies, object state, bool useExternalWindows, bool returnSnippetsAsKeywords) =>
      new CompletionProvider(namespaces, assemblies) { ReturnSnippetsAsKeywords = returnSnippetsAsKeywords };

    public void AddAssembly(string path)
    {
      if (!m_references.OfType<PortableExecutableReference>().Any(r => r.FilePath == path))
        m_references.Add(MetadataReference.CreateFromFile(path));
    }

    /// <summary>The code with the provider's usings in front (on the same line, so positions shift by their length only).</summary>
    SemanticModel Model(string code, out SyntaxTree tree)
    {
      tree = CSharpSyntaxTree.ParseText(m_usings + code);
      return CSharpCompilation.Create("Completion", new[] { tree }, m_references).GetSemanticModel(tree);
    }

    /// <summary>After a '.', the members of what stands before it; otherwise every name in scope.</summary>
    IEnumerable<ISymbol> Symbols(string code, int position, char trigger)
    {
      int at = m_usings.Length + position;
      var model = Model(code, out var tree);
      var token = tree.GetRoot().FindToken(System.Math.Max(0, at - 1));
      if (trigger == '.' && token.Parent is MemberAccessExpressionSyntax access)
      {
        var info = model.GetSymbolInfo(access.Expression).Symbol;
        var type = info as INamespaceOrTypeSymbol ?? model.GetTypeInfo(access.Expression).Type;
        return type == null ? Enumerable.Empty<ISymbol>() : model.LookupSymbols(at, type);
      }
      return model.LookupSymbols(at);
    }

    public Task<List<string>> GetCompletion(string code, int position, char trigger) =>
      Task.FromResult(Symbols(code, position, trigger).Select(s => s.Name).Where(n => n.Length > 0).Distinct().OrderBy(n => n).ToList());

    /// <summary>The completion list at the position, one item a name.</summary>
    public Task<List<CompletionItem>> GetCompletionItems(string code, int position, int lineNumber, int column, char trigger) =>
      Task.FromResult(Symbols(code, position, trigger).Where(s => s.Name.Length > 0).GroupBy(s => s.Name).OrderBy(g => g.Key)
        .Select(g => new CompletionItem { Label = g.Key, Kind = g.First().Kind.ToString() }).ToList());

    /// <summary>The item with the documentation of the first symbol of its name at the position.</summary>
    public Task<CompletionItem> ResolveCompletionItem2(string code, int position, CompletionItem item)
    {
      var symbol = Symbols(code, position, code.Length > 0 && position > 0 ? code[position - 1] : '\0').FirstOrDefault(s => s.Name == item.Label);
      item.Documentation = symbol?.ToDisplayString();
      return Task.FromResult(item);
    }

    /// <summary>The symbol the position is on, shown with its documentation.</summary>
    public Task<List<string>> ProvideHoverInfo(string code, int position)
    {
      var model = Model(code, out var tree);
      var node = tree.GetRoot().FindToken(m_usings.Length + position).Parent;
      var symbol = node == null ? null : model.GetSymbolInfo(node).Symbol ?? model.GetDeclaredSymbol(node);
      var info = symbol == null ? new List<string>() : new List<string> { symbol.ToDisplayString(), symbol.GetDocumentationCommentXml() };
      return Task.FromResult(info.Where(i => !string.IsNullOrEmpty(i)).ToList());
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
