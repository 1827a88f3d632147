// Stands in for the scripting runtime's diagnostics: a message with id, severity and an optional place in a code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Diagnostics
{
  public enum DiagnosticSeverity
  {
    None,
    Information,
    Info = Information,
    Warning,
    Error,
    Debug,
    Trace,
  }

  public sealed class CodeReference
  {
    public static CodeReference Empty { get; } = new CodeReference(null, default(TextPosition));

    public Uri Uri { get; }
    public TextPosition Position { get; }

    public CodeReference(Uri uri, TextPosition position)
    {
      Uri = uri;
      Position = position;
    }

    public CodeReference(Uri uri, int line, int column) : this(uri, new TextPosition(line, column)) { }

    /// <summary>True when the reference points into the code at the uri.</summary>
    public bool References(Uri uri) => Uri is not null && Uri == uri;

    /// <summary>True when the reference is on the position's line.</summary>
    public bool References(TextPosition position) => Position.LineNumber == position.LineNumber;

    /// <summary>Opens the code at the reference's uri.</summary>
    public bool TryCreateCode(out Code code) => CodeExtensions.TryCreateCode(Uri, out code);

    public override string ToString() => $"{Uri} {Position}";
  }

  public class Diagnostic
  {
    public string Id { get; protected set; }
    public DiagnosticSeverity Severity { get; protected set; }
    public string Message { get; protected set; }
    public CodeReference Reference { get; set; }
    public string Details { get; protected set; }
    public bool HasReference => Reference is not null;

    public Diagnostic(string id, DiagnosticSeverity severity, string message, CodeReference reference, string details)
    {
      Id = id;
      Severity = severity;
      Message = message;
      Reference = reference;
      Details = details;
    }

    public Diagnostic(string id, DiagnosticSeverity severity, string message) : this(id, severity, message, null, null) { }

    public Diagnostic(DiagnosticSeverity severity, string message) : this(string.Empty, severity, message, null, null) { }

    /// <summary>Errors pass when the options ask for errors, the others when they ask for warnings.</summary>
    public bool Matches(DiagnoseOptions options) => Severity == DiagnosticSeverity.Error ? options.Errors : options.Warnings;

    /// <summary>The same diagnostic at another place.</summary>
    public Diagnostic WithReference(CodeReference reference) => new Diagnostic(Id, Severity, Message, reference, Details);

    public override string ToString() => HasReference ? $"{Severity} {Id}: {Message} ({Reference.Position})" : $"{Severity} {Id}: {Message}";
  }

  public class Diagnosis : IEnumerable<Diagnostic>
  {
    public static Diagnosis Empty { get; } = new Diagnosis(Enumerable.Empty<Diagnostic>());

    readonly List<Diagnostic> m_diagnostics;

    public Diagnosis(IEnumerable<Diagnostic> diagnostics)
    {
      m_diagnostics = diagnostics.ToList();
    }

    public Diagnosis(params Diagnostic[] diagnostics) : this((IEnumerable<Diagnostic>)diagnostics) { }

    /// <summary>How many diagnostics it holds.</summary>
    public int Length => m_diagnostics.Count;

    public IEnumerator<Diagnostic> GetEnumerator() => m_diagnostics.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public override string ToString() => string.Join(Environment.NewLine, m_diagnostics);
  }

  /// <summary>Thrown when a code does not compile; carries the compiler's diagnostics.</summary>
  public class CompileException : Exception
  {
    public Diagnosis Diagnosis { get; }

    public CompileException(IEnumerable<Diagnostic> diagnostics)
      : base("Error compiling code" + Environment.NewLine + new Diagnosis(diagnostics ?? Enumerable.Empty<Diagnostic>()))
    {
      Diagnosis = new Diagnosis(diagnostics ?? Enumerable.Empty<Diagnostic>());
    }

    /// <summary>The diagnostic of an error met while compiling (the inner exception).</summary>
    public CompileException(Diagnostic diagnostic, Exception inner)
      : base("Error compiling code" + Environment.NewLine + new Diagnosis(new[] { diagnostic }), inner)
    {
      Diagnosis = new Diagnosis(new[] { diagnostic });
    }
  }
}
