namespace RhinoCodeEditor;

/// <summary>
/// A rule the browser trays apply to each listed path and code: include it, exclude it, or leave
/// it to the next rule (Default).
/// </summary>
public abstract class BrowserFilter
{
  public virtual BrowserFilterAction InspectPath(ILibraryPath path) => BrowserFilterAction.Default;

  public virtual BrowserFilterAction InspectCode(ICode code) => BrowserFilterAction.Default;
}
