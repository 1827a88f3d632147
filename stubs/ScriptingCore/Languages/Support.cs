// Stands in for the scripting runtime's language support server: completion and hover at a text position.
using System.Collections.Generic;
using System.Threading;

namespace Rhino.Runtime.Code.Languages
{
  public sealed class SupportCapabilities
  {
    public bool CanComplete { get; set; }
    public bool CanHover { get; set; }
    public bool CanDiagnose { get; set; }

    public static SupportCapabilities Completion => new SupportCapabilities { CanComplete = true };
    public static SupportCapabilities Diagnostics => new SupportCapabilities { CanDiagnose = true };
    public static SupportCapabilities Any => new SupportCapabilities { CanComplete = true, CanHover = true, CanDiagnose = true };

    /// <summary>What either offers.</summary>
    public static SupportCapabilities operator |(SupportCapabilities a, SupportCapabilities b) =>
      new SupportCapabilities { CanComplete = a.CanComplete || b.CanComplete, CanHover = a.CanHover || b.CanHover, CanDiagnose = a.CanDiagnose || b.CanDiagnose };
  }

  public interface ISupport
  {
    SupportCapabilities Capabilities { get; }
    IEnumerable<CompletionInfo> Complete(SupportRequest request, ICode code, int position, CompleteOptions options);
    IEnumerable<HoverInfo> Hover(SupportRequest request, ICode code, int position, HoverOptions options);
  }

  /// <summary>Turns a code's text and caret into the text and caret a completion is asked on.</summary>
  public interface ISupportCompleteTransformer
  {
    bool Transform(ICode code, string text, int position, CompleteOptions options, out string xformedText, out int xformedPosition);
  }

  public sealed class SupportRequest
  {
    public static SupportRequest Empty { get; } = new SupportRequest(null);

    public SynchronizationContext Context { get; }

    public SupportRequest(SynchronizationContext context) { Context = context; }
  }

  public sealed record CompleteOptions
  {
    public bool? WordBased { get; set; }
    public bool? Snippets { get; set; }
    public bool? Nested { get; set; }
  }

  public sealed class HoverOptions { }

  public sealed class CompleteSignatureOptions { }

  public enum CompletionKind
  {
    Text,
  }

  public sealed class CompletionInfo
  {
    public string Text { get; }
    public CompletionKind Kind { get; }

    public CompletionInfo(string text, CompletionKind kind)
    {
      Text = text;
      Kind = kind;
    }

    public override string ToString() => Text;
  }

  public sealed class HoverInfo
  {
    public string Text { get; }

    public HoverInfo(string text) { Text = text; }

    public override string ToString() => Text;
  }

  public sealed class SignatureInfo
  {
    public string Text { get; }
    public string Description { get; }
    public int ParameterIndex { get; }
    public IList<(string Name, string Type)> Parameters { get; } = new List<(string Name, string Type)>();

    public SignatureInfo(string text) { Text = text; }
  }
}
