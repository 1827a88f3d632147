/*
 * Registers non-executable text formats as languages: plain text, JSON, YAML, INI and Git
 * dot-files. All five share one TextCode type. TextCode overrides every stream, trace, compile and
 * execute hook with an empty body, reports that it cannot compile, run, debug or profile, and is
 * never cached. The five language classes differ only in the StorageExtensionLanguageSpecifier set
 * they expose. Each takes its identity from its caller and reports NonExecutableText capabilities.
 */
using System;
using System.Collections.Generic;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodePlatform.Rhino3D.Languages.Text
{
  /// <summary>
  /// Holds text only. IsCached always returns false and ExpireCache is empty, so there is no cache
  /// state to keep in step with edits.
  /// </summary>
  public class TextCode : Code
  {
    public TextCode(ILanguage lang) : base(lang)
    {
    }

    /// <summary>
    /// No streams are opened at the start of a run, so EndStreams has nothing to reset, whatever
    /// policy it is given.
    /// </summary>
    protected override void BeginStreams(RunContext context)
    {
    }
    protected override void EndStreams(ResetStreamPolicy resetPolicy)
    {
    }

    protected override void BeginTrace(IExecTracer tracer)
    {
    }

    protected override void EndTrace()
    {
    }

    /// <summary>
    /// CanCompile is false and Compile is empty, so a build does no work for this code.
    /// </summary>
    public override bool CanCompile => false;
    protected override void Compile(BuildContext context)
    {
    }

    /// <summary>
    /// Both IsCached overloads return false whatever the build context, matching a Compile that
    /// never produces anything to cache.
    /// </summary>
    public override bool IsCached()
    {
      return false;
    }

    public override bool IsCached(BuildContext context)
    {
      return false;
    }

    public override void ExpireCache()
    {
    }

    /// <summary>
    /// CanRun, CanDebug and CanProfile are all false, and Execute below has an empty body.
    /// </summary>
    public override bool CanRun => false;

    public override bool CanDebug => false;

    public override bool CanProfile => false;

    protected override void Execute(RunContext context)
    {
    }
  }

  /// <summary>
  /// Covers plain text through PlainTextSpecifiers. The four classes after it repeat this exact
  /// shape with other specifier sets.
  /// </summary>
  public sealed class TextLangauge : Language<TextCode>
  {
    public override LanguageIdentity Id { get; }

    /// <summary>
    /// NonExecutableText matches TextCode's false CanRun, CanDebug and CanProfile flags.
    /// </summary>
    public override LanguageCapabilities Capabilities { get; } =
      LanguageCapabilities.NonExecutableText;

    public sealed override IEnumerable<ILanguageSpecifier> Specifiers { get; } =
      StorageExtensionLanguageSpecifier.PlainTextSpecifiers;

    public TextLangauge(LanguageIdentity id)
    {
      Id = id;
    }

    /// <summary>
    /// Each call returns a new TextCode bound to this language.
    /// </summary>
    public override TextCode CreateCode()
    {
      return new TextCode(this);
    }

    public override LanguageStoredLibrary CreateLibrary(Uri uri)
    {
      throw new NotImplementedException();
    }

    public override LanguageSourceLibrary CreateLibrary(string name)
    {
      throw new NotImplementedException();
    }
  }

  /// <summary>
  /// Same shape as TextLangauge, but exposes JSONSpecifiers.
  /// </summary>
  public sealed class JsonLanguage : Language<TextCode>
  {
    public override LanguageIdentity Id { get; }

    public override LanguageCapabilities Capabilities { get; } =
      LanguageCapabilities.NonExecutableText;

    public sealed override IEnumerable<ILanguageSpecifier> Specifiers { get; } =
      StorageExtensionLanguageSpecifier.JSONSpecifiers;

    public JsonLanguage(LanguageIdentity id)
    {
      Id = id;
    }

    public override TextCode CreateCode()
    {
      return new TextCode(this);
    }

    public override LanguageStoredLibrary CreateLibrary(Uri uri)
    {
      throw new NotImplementedException();
    }

    public override LanguageSourceLibrary CreateLibrary(string name)
    {
      throw new NotImplementedException();
    }
  }

  /// <summary>
  /// Same shape as TextLangauge, but exposes YamlSpecifiers.
  /// </summary>
  public sealed class YamlLanguage : Language<TextCode>
  {
    public override LanguageIdentity Id { get; }

    public override LanguageCapabilities Capabilities { get; } =
      LanguageCapabilities.NonExecutableText;

    public sealed override IEnumerable<ILanguageSpecifier> Specifiers { get; } =
      StorageExtensionLanguageSpecifier.YamlSpecifiers;

    public YamlLanguage(LanguageIdentity id)
    {
      Id = id;
    }

    public override TextCode CreateCode()
    {
      return new TextCode(this);
    }

    public override LanguageStoredLibrary CreateLibrary(Uri uri)
    {
      throw new NotImplementedException();
    }

    public override LanguageSourceLibrary CreateLibrary(string name)
    {
      throw new NotImplementedException();
    }
  }

  /// <summary>
  /// Same shape as TextLangauge, but exposes IniSpecifiers.
  /// </summary>
  public sealed class IniLanguage : Language<TextCode>
  {
    public override LanguageIdentity Id { get; }

    public override LanguageCapabilities Capabilities { get; } =
      LanguageCapabilities.NonExecutableText;

    public sealed override IEnumerable<ILanguageSpecifier> Specifiers { get; } =
      StorageExtensionLanguageSpecifier.IniSpecifiers;

    public IniLanguage(LanguageIdentity id)
    {
      Id = id;
    }

    public override TextCode CreateCode()
    {
      return new TextCode(this);
    }

    public override LanguageStoredLibrary CreateLibrary(Uri uri)
    {
      throw new NotImplementedException();
    }

    public override LanguageSourceLibrary CreateLibrary(string name)
    {
      throw new NotImplementedException();
    }
  }

  /// <summary>
  /// Same shape as TextLangauge, but exposes GitDotFileSpecifiers.
  /// </summary>
  public sealed class GitDotFileLanguage : Language<TextCode>
  {
    public override LanguageIdentity Id { get; }

    public override LanguageCapabilities Capabilities { get; } =
      LanguageCapabilities.NonExecutableText;

    public sealed override IEnumerable<ILanguageSpecifier> Specifiers { get; } =
      StorageExtensionLanguageSpecifier.GitDotFileSpecifiers;

    public GitDotFileLanguage(LanguageIdentity id)
    {
      Id = id;
    }

    public override TextCode CreateCode()
    {
      return new TextCode(this);
    }

    public override LanguageStoredLibrary CreateLibrary(Uri uri)
    {
      throw new NotImplementedException();
    }

    public override LanguageSourceLibrary CreateLibrary(string name)
    {
      throw new NotImplementedException();
    }
  }
}
