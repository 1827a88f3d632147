// Stands in for the scripting runtime's language base: identity, runtime, support server, init status, templates and code creation.
using System;
using System.Collections.Generic;
using Rhino.Runtime.Code.Environments;

namespace Rhino.Runtime.Code.Languages
{
  /// <summary>Whether a language's codes run, and how the editor treats them.</summary>
  public sealed class LanguageCapabilities
  {
    public static LanguageCapabilities None { get; } = new LanguageCapabilities(false, Editing.EditorKind.Inaccessible);
    public static LanguageCapabilities ExecutableText { get; } = new LanguageCapabilities(true, Editing.EditorKind.RequireEditing);
    /// <summary>Executable text whose runs can be traced (debugged and profiled).</summary>
    public static LanguageCapabilities ExecutableTracableText { get; } = new LanguageCapabilities(true, Editing.EditorKind.RequireEditing) { CanTrace = true };
    /// <summary>Text the editor edits and nothing runs (plain text, data files, Markdown).</summary>
    public static LanguageCapabilities NonExecutableText { get; } = new LanguageCapabilities(false, Editing.EditorKind.RequireEditing);
    /// <summary>Codes that run and have no editor unless one is given.</summary>
    public static LanguageCapabilities Execution { get; } = new LanguageCapabilities(true, Editing.EditorKind.Inaccessible);

    public bool CanExecute { get; }
    public Editing.EditorKind EditorKind { get; }
    /// <summary>What the language's support server offers (completion, diagnostics); nothing unless set.</summary>
    public SupportCapabilities Support { get; private set; } = new SupportCapabilities();
    /// <summary>Whether the language has environments (module search paths, packages).</summary>
    public bool HasEnviron { get; private set; }
    /// <summary>Whether runs of the language's codes can be traced (debugged and profiled).</summary>
    public bool CanTrace { get; private set; }

    public LanguageCapabilities WithSupport(SupportCapabilities support) => new LanguageCapabilities(CanExecute, EditorKind) { Support = support, HasEnviron = HasEnviron, CanTrace = CanTrace };

    public LanguageCapabilities WithEditor(Editing.EditorKind editorKind) => new LanguageCapabilities(CanExecute, editorKind) { Support = Support, HasEnviron = HasEnviron, CanTrace = CanTrace };

    public LanguageCapabilities WithEnviron() => new LanguageCapabilities(CanExecute, EditorKind) { Support = Support, HasEnviron = true, CanTrace = CanTrace };

    LanguageCapabilities(bool canExecute, Editing.EditorKind editorKind)
    {
      CanExecute = canExecute;
      EditorKind = editorKind;
    }
  }

  public interface ILanguage
  {
    LanguageIdentity Id { get; }
    IRuntime Runtime { get; }
    ISupport Support { get; }
    LanguageCapabilities Capabilities { get; }
    LanguageStatus Status { get; }
    IEnvirons Environs { get; }
    IDictionary<string, string> Templates { get; }
    /// <summary>What tells the storages that hold the language's code (their extensions).</summary>
    ILanguageSpecifier[] LanguageSpecifiers { get; }
    IEnumerable<ILanguageSpecifier> Specifiers { get; }
    Code CreateCode();
    LanguageStoredLibrary CreateLibrary(Uri uri);
    LanguageSourceLibrary CreateLibrary(string name);
  }

  public abstract class Language<TCode> : Language, ILanguage, ISpecifiedLanguage, IEditingLanguage where TCode : Code
  {
    public abstract LanguageIdentity Id { get; }
    public virtual IRuntime Runtime { get; }
    public virtual ISupport Support { get; }
    public virtual LanguageCapabilities Capabilities => RegisteredCapabilities ?? LanguageCapabilities.None;
    public virtual IEnumerable<ILanguageSpecifier> Specifiers => LanguageSpecifiers;
    public virtual ILanguageSpecifier[] LanguageSpecifiers { get; } = Array.Empty<ILanguageSpecifier>();
    public virtual Editing.IEditorSupport<TCode> EditorSupport { get; }
    public virtual Editing.IEditor<TCode> Editor { get; }
    public LanguageStatus Status { get; }
    public IDictionary<string, string> Templates { get; } = new Dictionary<string, string>();
    public virtual IEnvirons Environs { get; } = new LanguageEnvirons();

    protected Language() { Status = new LanguageStatus(this); }

    public abstract TCode CreateCode();

    /// <summary>A code of the language with the text.</summary>
    public TCode CreateCode(string text)
    {
      var code = CreateCode();
      code.Text.Set(text);
      return code;
    }

    Code ILanguage.CreateCode() => CreateCode();

    public virtual LanguageStoredLibrary CreateLibrary(Uri uri) => throw new NotSupportedException();

    public virtual LanguageSourceLibrary CreateLibrary(string name) => throw new NotSupportedException();

    Editing.IEditContext<TControl> IEditingLanguage.Edit<TControl>(Code code, Editing.EditorTheme theme) =>
      (Editor ?? throw new NotSupportedException($"{Id.Name} has no editor of its own")).CreateContext<TControl>((TCode)code, EditorSupport, Editing.EditContextOptions.Default, theme);

    public override string ToString() => Id.ToString();
  }

  /// <summary>A language whose codes can open in the language's own editor.</summary>
  internal interface IEditingLanguage
  {
    Editing.IEditContext<TControl> Edit<TControl>(Code code, Editing.EditorTheme theme);
  }

  /// <summary>The environments a language's code can use.</summary>
  public sealed class LanguageEnvirons : IEnvirons
  {
    public IEnviron Shared => NuGetEnvirons.User;
    public IEnumerable<IEnviron> QueryEnvirons() => new[] { Shared };
    public IEnviron OfIdentity(string environId) => environId == Shared.Id ? Shared : null;
    public IEnumerable<string> SearchPaths => System.Linq.Enumerable.Empty<string>();
  }

  public interface ILanguageSpecifier { }

  /// <summary>A language whose specifiers tell which storages hold its code.</summary>
  internal interface ISpecifiedLanguage
  {
    IEnumerable<ILanguageSpecifier> Specifiers { get; }
  }

  /// <summary>Storages whose uri ends in the extension (given without the dot) hold code of the spec.</summary>
  public sealed class UriExtensionLanguageSpecifier : ILanguageSpecifier
  {
    public string Description { get; }
    public string Extension { get; }
    public LanguageSpec Spec { get; }

    public UriExtensionLanguageSpecifier(string description, string extension, LanguageSpec spec)
    {
      Description = description;
      Extension = extension.TrimStart('.');
      Spec = spec;
    }
  }

  public sealed class TextLanguageSpecifier : ILanguageSpecifier
  {
    /// <summary>A first line of the form "#! language" names the language.</summary>
    public static TextLanguageSpecifier HashBang { get; } = new TextLanguageSpecifier("#!");

    public string Marker { get; }

    TextLanguageSpecifier(string marker) { Marker = marker; }
  }

  public sealed class StorageExtensionLanguageSpecifier : ILanguageSpecifier
  {
    public static IEnumerable<StorageExtensionLanguageSpecifier> CSharpSpecifiers { get; } = new[] { new StorageExtensionLanguageSpecifier(".cs"), new StorageExtensionLanguageSpecifier(".csx") };
    public static IEnumerable<StorageExtensionLanguageSpecifier> VisualBasicSpecifiers { get; } = new[] { new StorageExtensionLanguageSpecifier(".vb") };
    public static IEnumerable<StorageExtensionLanguageSpecifier> Python2Specifiers { get; } = new[] { new StorageExtensionLanguageSpecifier(".py"), new StorageExtensionLanguageSpecifier(".py2") };
    public static IEnumerable<StorageExtensionLanguageSpecifier> Python3Specifiers { get; } = new[] { new StorageExtensionLanguageSpecifier(".py"), new StorageExtensionLanguageSpecifier(".py3") };
    public static IEnumerable<StorageExtensionLanguageSpecifier> PlainTextSpecifiers { get; } = new[] { new StorageExtensionLanguageSpecifier(".txt") };
    public static IEnumerable<StorageExtensionLanguageSpecifier> JSONSpecifiers { get; } = new[] { new StorageExtensionLanguageSpecifier(".json") };
    public static IEnumerable<StorageExtensionLanguageSpecifier> YamlSpecifiers { get; } = new[] { new StorageExtensionLanguageSpecifier(".yaml"), new StorageExtensionLanguageSpecifier(".yml") };
    public static IEnumerable<StorageExtensionLanguageSpecifier> IniSpecifiers { get; } = new[] { new StorageExtensionLanguageSpecifier(".ini") };
    public static IEnumerable<StorageExtensionLanguageSpecifier> GitDotFileSpecifiers { get; } = new[] { new StorageExtensionLanguageSpecifier(".gitignore"), new StorageExtensionLanguageSpecifier(".gitattributes") };
    public static IEnumerable<StorageExtensionLanguageSpecifier> MarkdownSpecifiers { get; } = new[] { new StorageExtensionLanguageSpecifier(".md") };

    public string Extension { get; }

    StorageExtensionLanguageSpecifier(string extension) { Extension = extension; }

    /// <summary>Storages whose name ends in the extension hold codes of the language spec.</summary>
    public StorageExtensionLanguageSpecifier(string title, string extension, LanguageSpec spec)
    {
      Title = title;
      Extension = extension.StartsWith(".") ? extension : "." + extension;
      Spec = spec;
    }

    public string Title { get; }
    public LanguageSpec Spec { get; }
  }
}
