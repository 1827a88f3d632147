// Stands in for the scripting runtime's code helpers: whether a code has a place (uri), and an error of its run as the code reports it.
using System;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code
{
  public static class CodeExtensions
  {
    public static bool HasUri(this ICode code) => code?.Uri is not null;

    public static bool EqualsTitle(this ICode code, ICode other) => string.Equals(code.Title, other.Title, StringComparison.Ordinal);

    public static bool EqualsText(this ICode code, ICode other) => string.Equals(code.Text, other.Text, StringComparison.Ordinal);

    /// <summary>A code of the language the uri's extension names, loaded from the storage a site makes for the uri.</summary>
    internal static bool TryCreateCode(Uri uri, out Code code)
    {
      code = null;
      var storage = uri is null ? null : RhinoCode.StorageSites.CreateStorage(uri);
      var spec = uri is null ? null : RhinoCode.Languages.SpecOfExtension(Storage.UriExtensions.GetEndpointExt(uri));
      var language = spec is null ? null : RhinoCode.Languages.QueryLatest(spec);
      if (storage is null || language is null)
        return false;
      try
      {
        code = language.CreateCode();
        code.Load(storage);
        return true;
      }
      catch (Exception)
      {
        code = null;
        return false;
      }
    }
  }

  public abstract partial class Code
  {
    /// <summary>The exception as this code's run would report it (an error raised outside the run, such as the platform's).</summary>
    public ExecuteException Throw(RunContext context, Exception exception) => ParseException(context, exception);

    /// <summary>Opens the code in its language's own editor (a self-editing language); the edit context options have no settings here.</summary>
    public virtual Editing.IEditContext<TControl> Edit<TControl>(Editing.EditorOptions options, Editing.EditorTheme theme) =>
      (Language as Languages.IEditingLanguage ?? throw new NotSupportedException($"{Language.Id.Name} has no editor of its own")).Edit<TControl>(this, theme);
  }
}
