/*
 * Declares Markdown as a language whose documents are MarkdownCode objects. Documents are
 * recognised by the md extension and edited by MarkdownEditor. Nothing can be run: the runtime
 * refuses packages and Reset does nothing, and both the language and editor-support capabilities
 * are None. CreateCode passes this language to each new document.
 */
namespace RhinoCodeEditor.Markdown;

public sealed class MarkdownLanguage: Language<MarkdownCode>
{
  /// <summary>
  /// A runtime with no execution state: adding a package by spec or by instance throws
  /// NotSupportedException.
  /// </summary>
  private sealed class MarkdownRuntime: Rhino.Runtime.Code.Languages.Runtime
  {
    public override void AddPackage(PackageSpec pkgSpec)
    {
      throw new NotSupportedException();
    }
    
    public override void AddPackage(RuntimePackage package)
    {
      throw new NotSupportedException();
    }
    
    public override void Reset()
    {
    }
  }

  private sealed class MarkdownEditorSupport: Rhino.Runtime.Code.Editing.EditorSupport<MarkdownCode>
  {
    public override EditorSupportCapabilities Capabilities { get; } = EditorSupportCapabilities.None;
  }

  /// <summary>
  /// Family spec that the md specifier below attaches to files it matches.
  /// </summary>
  public static LanguageSpec MarkdownFamilySpec { get; } = new("*.*.markdown");
  
  public override MarkdownCode CreateCode()
  {
    return new MarkdownCode(this);
  }

  public override LanguageIdentity Id { get; } = new("Markdown", "teltera.markdig.markdown", new Version(0, 30, 4));

  public override LanguageCapabilities Capabilities { get; } = LanguageCapabilities.None;

  public override ILanguageSpecifier[] LanguageSpecifiers { get; } =
  [
    new UriExtensionLanguageSpecifier("Markdown (*.md)", "md", MarkdownFamilySpec) 
  ];

  public override IRuntime Runtime { get; } = new MarkdownRuntime();

  public override IEditorSupport<MarkdownCode> EditorSupport { get; } = new MarkdownEditorSupport();

  public override IEditor<MarkdownCode> Editor { get; } = new MarkdownEditor();
}
