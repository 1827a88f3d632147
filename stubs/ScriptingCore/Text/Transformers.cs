// Stands in for the scripting runtime's text transformers: the stack that turns a code's text into what is compiled, and maps positions back.
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Text
{
  public enum SourceGroup
  {
    /// <summary>Applied to every build.</summary>
    Primary,
    /// <summary>Applied first, to tracing builds only.</summary>
    Tracer,
  }

  public class CodeTransformOptions
  {
    public CodeTransformOptions() { }

    /// <summary>Options of a derived kind made from plain ones (nothing to copy here).</summary>
    protected CodeTransformOptions(CodeTransformOptions options) { }
  }

  public abstract class CodeSourceTransformer
  {
    /// <summary>Maps positions in the last text this transformer made to the text it was given.</summary>
    public TextPositionConverter PositionConverter { get; protected set; }

    public abstract bool Transform(BuildContext context, ICode code, string text, out string transformedText, CodeTransformOptions options);
  }

  public sealed class TransformerStack
  {
    readonly List<CodeSourceTransformer> m_primary = new List<CodeSourceTransformer>();
    readonly List<CodeSourceTransformer> m_tracer = new List<CodeSourceTransformer>();

    /// <summary>The transformers of completion requests.</summary>
    public Stack<ISupportCompleteTransformer> Support { get; } = new Stack<ISupportCompleteTransformer>();

    public void Push(SourceGroup group, CodeSourceTransformer transformer)
    {
      (group == SourceGroup.Tracer ? m_tracer : m_primary).Add(transformer);
    }

    /// <summary>The transformers a build of this kind applies, in the order they apply: a debug or profile build's tracer group first, then the primary group; in each group the last pushed first (a wrapper pushed over a language's own transformer rewrites the text before it).</summary>
    public IEnumerable<CodeSourceTransformer> OfSource(BuildKind kind)
    {
      var primary = Enumerable.Reverse(m_primary);
      return (kind > BuildKind.Release ? Enumerable.Reverse(m_tracer).Concat(primary) : primary).ToArray();
    }

    /// <summary>Applies the transformers of the build kind in turn.</summary>
    public bool Transform(BuildContext context, ICode code, string text, out string transformedText, CodeTransformOptions options)
    {
      transformedText = text;
      foreach (var transformer in OfSource(context.BuildKind))
      {
        if (!transformer.Transform(context, code, transformedText, out var next, options))
          return false;
        transformedText = next;
      }
      return true;
    }

    /// <summary>Moves diagnostics from the compiled text back to the code's own text, through each transformer, last applied first.</summary>
    public IEnumerable<Diagnostic> ConvertPositions(BuildKind kind, IEnumerable<Diagnostic> diagnostics)
    {
      var converters = OfSource(kind).Reverse().Select(t => t.PositionConverter).Where(c => c is not null).ToArray();
      foreach (var diagnostic in diagnostics ?? Enumerable.Empty<Diagnostic>())
      {
        if (!diagnostic.HasReference)
        {
          yield return diagnostic;
          continue;
        }
        var position = diagnostic.Reference.Position;
        foreach (var converter in converters)
        {
          if (position == TextPosition.None)
            break;
          position = converter.Convert(new[] { position }).TryGetValue(position, out var mapped) ? mapped : converter.Convert(position);
        }
        yield return diagnostic.WithReference(new CodeReference(diagnostic.Reference.Uri, position));
      }
    }
  }
}
