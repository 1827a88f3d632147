// Stands in for the scripting runtime's text transformers a caller applies by itself (not through a code's transformer stack), with their typed options and the format options they honour.
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Text
{
  /// <summary>How text made by a transformer is laid out; a null value leaves the choice to the transformer.</summary>
  public sealed class FormatOptions
  {
    public static FormatOptions Empty { get; } = new FormatOptions();

    public bool? IndentWithSpaces { get; set; }

    public override bool Equals(object obj) => obj is FormatOptions other && other.IndentWithSpaces == IndentWithSpaces;

    public override int GetHashCode() => IndentWithSpaces.GetHashCode();

    /// <summary>The choices both make alike.</summary>
    public static FormatOptions operator &(FormatOptions a, FormatOptions b) =>
      new FormatOptions { IndentWithSpaces = a.IndentWithSpaces == b.IndentWithSpaces ? a.IndentWithSpaces : null };

    public static bool operator ==(FormatOptions a, FormatOptions b) => a is null ? b is null : a.Equals(b);

    public static bool operator !=(FormatOptions a, FormatOptions b) => !(a == b);
  }

  public interface ICodeTextTransformer
  {
    bool Transform(BuildContext context, ICode code, string text, out string transformedText, CodeTransformOptions options);
  }

  public abstract class CodeTransformer : ICodeTextTransformer
  {
    public abstract bool Transform(BuildContext context, ICode code, string text, out string transformedText, CodeTransformOptions options);
  }

  /// <summary>A transformer with options of its own kind; options of another kind are turned into its kind first.</summary>
  public abstract class CodeTextTransformer<TOptions> : ICodeTextTransformer where TOptions : CodeTransformOptions
  {
    public abstract bool Transform(BuildContext context, ICode code, string text, out string transformedText, TOptions options);

    protected abstract TOptions CreateOptions(CodeTransformOptions options);

    bool ICodeTextTransformer.Transform(BuildContext context, ICode code, string text, out string transformedText, CodeTransformOptions options) =>
      Transform(context, code, text, out transformedText, options as TOptions ?? CreateOptions(options));
  }
}
