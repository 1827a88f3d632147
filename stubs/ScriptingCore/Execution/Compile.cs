// Stands in for the scripting runtime's compile inputs and outputs: references, sources and the cache of a built code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Rhino.Runtime.Code.Execution
{
  /// <summary>An assembly a compile references, by path.</summary>
  public class CompileReference : IEquatable<CompileReference>
  {
    public string Path { get; }
    public bool PathExists => File.Exists(Path);

    protected CompileReference(string path) { Path = path; }

    public static CompileReference FromPath(string path) => new CompileReference(path);

    public static CompileReference FromAssembly(Assembly assembly) => new CompileReference(assembly.Location);

    public static implicit operator CompileReference(string path) => new CompileReference(path);

    public static implicit operator CompileReference(Assembly assembly) => FromAssembly(assembly);

    /// <summary>Loads the assembly into the process so the compiled code can use it.</summary>
    public bool TryLoad()
    {
      if (!PathExists)
        return false;
      try
      {
        Assembly.LoadFrom(Path);
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    public bool Equals(CompileReference other) => other is not null && string.Equals(Path, other.Path, StringComparison.OrdinalIgnoreCase);

    public override bool Equals(object obj) => Equals(obj as CompileReference);

    public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Path ?? string.Empty);

    public override string ToString() => Path;
  }

  public static class CompileReferenceExtensions
  {
    /// <summary>The references that are assemblies: every reference here is an assembly's path.</summary>
    public static IEnumerable<CompileReference> GetAssemblies(this IEnumerable<CompileReference> references) => references;
  }

  /// <summary>A text handed to a compiler, with the path its diagnostics name.</summary>
  public sealed class CompileSource
  {
    public string Text { get; }
    public string Path { get; }

    public CompileSource(string text, string path)
    {
      Text = text;
      Path = path;
    }

    public CompileSource(string text, Uri uri) : this(text, uri?.ToString()) { }
  }

  /// <summary>What a build made of a code; valid while the code's text and the build kind stay the same.</summary>
  public abstract class CompileCache<T> : IDisposable
  {
    readonly string m_text;
    readonly BuildKind m_kind;

    public T CachedObject { get; }

    protected CompileCache(Code code, T cachedObject, BuildContext context)
    {
      CachedObject = cachedObject;
      m_text = code?.Text;
      m_kind = context.BuildKind;
    }

    public virtual bool IsValid(Code code) => m_text == code.Text;

    public virtual bool IsValid(Code code, BuildContext context)
    {
      return context.CachePolicy != CachePolicy.Never && m_kind == context.BuildKind && IsValid(code);
    }

    public void Dispose() => Dispose(true);

    /// <summary>Lets a cache release what it made (nothing to release here).</summary>
    protected virtual void Dispose(bool disposing) { }
  }

  public abstract class CodeSpecifierResult
  {
    protected readonly bool m_specified;

    public ICode Code { get; }

    protected CodeSpecifierResult(bool specified) { m_specified = specified; }

    /// <summary>Whether the text specified anything (a found specification, even an empty one).</summary>
    internal bool IsSpecified => m_specified;

    protected CodeSpecifierResult(bool specified, ICode code) : this(specified) { Code = code; }
  }

  /// <summary>Reads a specification (such as load lines) from the first lines of a code's text.</summary>
  public abstract class CodeSpecifierByText<T> where T : CodeSpecifierResult
  {
    protected readonly int m_maxlines = 100;
    readonly T m_notSpecified;

    protected CodeSpecifierByText(T notSpecified) { m_notSpecified = notSpecified; }

    public T Specify(ICode code) => code is null ? m_notSpecified : Parse(code);

    protected abstract T Parse(ICode code);
  }
}

namespace Rhino.Runtime.Code
{
  /// <summary>The text of a code other than the one being built, taken when it is referenced.</summary>
  public partial class Template : IEquatable<Template>
  {
    public string Text { get; set; }
    public Uri Uri { get; set; }

    public Template(ICode code)
    {
      Text = code.Text;
      Uri = code.Uri;
    }

    public bool Equals(Template other) => other is not null && Equals(Uri, other.Uri);

    public override bool Equals(object obj) => Equals(obj as Template);

    public override int GetHashCode() => Uri?.GetHashCode() ?? 0;
  }
}
