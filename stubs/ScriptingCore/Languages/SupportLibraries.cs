// Stands in for the scripting runtime's help libraries of a language support: the supports here offer none.
namespace Rhino.Runtime.Code.Languages
{
  public static class SupportLibraries
  {
    /// <summary>The support's own help library, or null when it has none.</summary>
    public static Editing.EditorLibrary GetLibrary(this ISupport support) => GetLibrary(support, null);

    /// <summary>The support's help library of the module name, or null when it has none.</summary>
    public static Editing.EditorLibrary GetLibrary(this ISupport support, string name) => null;
  }
}
