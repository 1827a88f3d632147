/*
 * Lists completion display texts for a script at a caret offset. Each call builds a fresh ad hoc
 * workspace holding one C# project and one script document made from the code text, then asks
 * Roslyn's completion service at that offset. The MEF host is static and shared by all instances.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Completion;
using Microsoft.CodeAnalysis.Host.Mef;
using Microsoft.CodeAnalysis.Text;
using Rhino.Runtime.Code.Text;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Languages.Roslyn.Core
{
  internal class RoslynCompletion<TCode,TLangVersion>
      where TCode : RoslynCode<TLangVersion>
  {
    private readonly Language<TCode> _language;

    /// <summary>
    /// Created once for the type, since building MEF host services is costly.
    /// </summary>
    private static readonly MefHostServices s_host =
            MefHostServices.Create(MefHostServices.DefaultAssemblies);

    public RoslynCompletion(Language<TCode> language)
    {
      _language = language;
    }

    public List<string> GetCompletion(TCode code, int position)
    {
      var workspace = new AdhocWorkspace(s_host, "Custom");

      Project proj = workspace.AddProject(ProjectInfo.Create(ProjectId.CreateNewId(), VersionStamp.Create(), code.Title, code.Title + ".dll", "C#")
                .WithMetadataReferences(GetReferences())
                .WithCompilationOptions(new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, usings: new[] { "System" })));

      // Script kind lets top-level statements parse without an enclosing class.
      var document = workspace.AddDocument(DocumentInfo.Create(DocumentId.CreateNewId(proj.Id),
          code.Title,
          sourceCodeKind: SourceCodeKind.Script,
          loader: TextLoader.From(TextAndVersion.Create(SourceText.From((string)code.Text), VersionStamp.Create()))));

      var completionTask = CompletionService.GetService(document).GetCompletionsAsync(document, position);
      // Blocks the calling thread until completions are ready.
      completionTask.Wait();

      // A null completion result yields an empty list instead of null.
      return completionTask.Result?.ItemsList.Select(i => i.DisplayText).ToList() ?? new List<string>();
    }

    private IEnumerable<MetadataReference> GetReferences()
    {
      // Runtime references whose file does not exist are skipped; the rest are yielded lazily.
      foreach (var asmRef in _language.Runtime.References.Where(l => l.PathExists))
        yield return MetadataReference.CreateFromFile(asmRef.Path);
    }
  }
}
