using System.Collections.Generic;
using System.IO;
using System.Linq;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Host.Mef;
using Microsoft.CodeAnalysis.QuickInfo;
using Microsoft.CodeAnalysis.Text;

namespace Rhino.Runtime.Code.Languages.Roslyn.Core
{
  /// <summary>
  /// Language support of a Roslyn language: completion at a position of a code's text, and hover
  /// text with the documentation of the runtime's members.
  /// </summary>
  internal sealed class RoslynLanguageServer<TCode, TLangVersion> : ISupport
    where TCode : RoslynCode<TLangVersion>
  {
    static readonly MefHostServices s_host = MefHostServices.Create(MefHostServices.DefaultAssemblies);

    public SupportCapabilities Capabilities { get; } = new SupportCapabilities { CanComplete = true, CanHover = true };

    public IEnumerable<CompletionInfo> Complete(SupportRequest request, ICode code, int position, CompleteOptions options)
    {
      var language = (Language<TCode>)((TCode)code).Language;
      return new RoslynCompletion<TCode, TLangVersion>(language)
        .GetCompletion((TCode)code, position)
        .Select(text => new CompletionInfo(text, CompletionKind.Text));
    }

    public IEnumerable<HoverInfo> Hover(SupportRequest request, ICode code, int position, HoverOptions options)
    {
      var document = CreateDocument((TCode)code);
      var quickInfo = QuickInfoService.GetService(document)?.GetQuickInfoAsync(document, position).Result;
      if (quickInfo is null)
        return Enumerable.Empty<HoverInfo>();
      return quickInfo.Sections.Select(s => new HoverInfo(s.Text)).Where(h => h.Text.Length > 0).ToArray();
    }

    /// <summary>
    /// A script document over the runtime's references; each reference reads its documentation
    /// from the runtime's reference pack, or from the XML file beside it.
    /// </summary>
    static Document CreateDocument(TCode code)
    {
      // An assembly the runtime references twice (the reference pack's and the host's copy) is
      // taken from its first reference only.
      var references = code.Language.Runtime.References
        .Where(r => r.PathExists)
        .GroupBy(r => Path.GetFileName(r.Path), System.StringComparer.OrdinalIgnoreCase)
        .Select(g => g.First())
        .Select(r => MetadataReference.CreateFromFile(r.Path, documentation: GetDocumentation(r.Path)));

      var workspace = new AdhocWorkspace(s_host, "Custom");
      var project = workspace.AddProject(ProjectInfo.Create(ProjectId.CreateNewId(), VersionStamp.Create(), code.Title, code.Title + ".dll", LanguageNames.CSharp)
        .WithMetadataReferences(references)
        .WithCompilationOptions(new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, usings: new[] { "System" })));
      return workspace.AddDocument(DocumentInfo.Create(DocumentId.CreateNewId(project.Id), code.Title,
        sourceCodeKind: SourceCodeKind.Script,
        loader: TextLoader.From(TextAndVersion.Create(SourceText.From((string)code.Text), VersionStamp.Create()))));
    }

    static DocumentationProvider GetDocumentation(string assemblyPath)
    {
      if (RuntimeDocumentation.GetProvider(assemblyPath) is { } provider)
        return provider;
      var xml = Path.ChangeExtension(assemblyPath, ".xml");
      return File.Exists(xml) ? XmlDocumentationProvider.CreateFromFile(xml) : null;
    }
  }
}
