// Stands in for the scripting runtime's language base: identity, runtime, support server, init status, templates and code creation.
using System;
using System.Collections.Generic;
using Rhino.Runtime.Code.Environments;

namespace Rhino.Runtime.Code.Languages
{
  [Flags]
  public enum LanguageCapabilities
  {
    None = 0,
    ExecutableText = 1,
  }

  public interface ILanguage
  {
    LanguageIdentity Id { get; }
    IRuntime Runtime { get; }
    ISupport Support { get; }
    LanguageCapabilities Capabilities { get; }
    LanguageStatus Status { get; }
    IDictionary<string, string> Templates { get; }
    Code CreateCode();
  }

  public abstract class Language<TCode> : ILanguage where TCode : Code
  {
    public abstract LanguageIdentity Id { get; }
    public abstract IRuntime Runtime { get; }
    public abstract ISupport Support { get; }
    public virtual LanguageCapabilities Capabilities { get; } = LanguageCapabilities.None;
    public abstract IEnumerable<ILanguageSpecifier> Specifiers { get; }
    public LanguageStatus Status { get; } = new LanguageStatus();
    public IDictionary<string, string> Templates { get; } = new Dictionary<string, string>();
    public LanguageEnvirons Environs { get; } = new LanguageEnvirons();

    public abstract TCode CreateCode();

    Code ILanguage.CreateCode() => CreateCode();

    public virtual LanguageStoredLibrary CreateLibrary(Uri uri) => throw new NotSupportedException();

    public virtual LanguageSourceLibrary CreateLibrary(string name) => throw new NotSupportedException();

    public override string ToString() => Id.ToString();
  }

  /// <summary>The environments a language's code can use.</summary>
  public sealed class LanguageEnvirons
  {
    public IEnviron Shared => NuGetEnvirons.User;
  }

  public interface ILanguageSpecifier { }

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

    public string Extension { get; }

    StorageExtensionLanguageSpecifier(string extension) { Extension = extension; }
  }
}
