using Rhino.Runtime.Code.Projects;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Adds to the editor-ready check: a project is open. Its statics save the project and remove its
/// items, asking the user where and whether.
/// </summary>
abstract class WithProjectCommand : WithEditorReadyCommand
{
  public override StateScope StateScope { get; protected set; } =
    StateScope.CurrentStateChange |
    StateScope.ActiveProjectChange;

  public override void UpdateState(RCE rce)
  {
    base.UpdateState(rce);
    Enabled &= rce.ActiveState.HasProject;
  }

  /// <summary>
  /// Stores the project where it was stored; a project never stored is saved as a new one.
  /// </summary>
  public static void SaveProject(RCE rce, IStorageSite site, IProject project)
  {
    if (!project.HasStorage)
    {
      SaveProjectAs(rce, site, project);
      return;
    }

    try
    {
      project.Store();
    }
    catch (Exception ex)
    {
      RhinoCode.Logger.Error($"Error saving project | {ex}");
      rce.NotifyError(L("Error saving project"));
    }
  }

  /// <summary>
  /// Asks the site where to store the project and stores it there; cancelling stores nothing.
  /// </summary>
  public static void SaveProjectAs(RCE rce, IStorageSite site, IProject project)
  {
    try
    {
      using var context = site.Open(rce, ThemeRegistry.StorageSiteTheme);
      if (context.Store(project.Server.StorageFilters, L("Save Project"), project.Identity.Name) is { } storage)
        project.Store(storage);
    }
    catch (Exception ex)
    {
      RhinoCode.Logger.Error($"Error saving project as | {ex}");
      rce.NotifyError(L("Error saving project"));
    }
  }

  /// <summary>
  /// Removes the code from the project once the user agrees.
  /// </summary>
  public static void RemoveItem(RCE rce, IProject project, ProjectCode code)
  {
    if (project is null)
      return;

    if (rce.PromptQuestion(string.Format(L("Are you sure you want to remove \"{0}\" from project?"), code.Title)) == DialogResult.Yes
        && !project.Remove(code))
      rce.NotifyError(L("Error removing project item"));
  }

  /// <summary>
  /// Removes the project's codes under the path once the user agrees.
  /// </summary>
  public static void RemovePath(RCE rce, IProject project, ProjectPath path)
  {
    if (project is null)
      return;

    if (rce.PromptQuestion(string.Format(L("Are you sure you want to remove \"{0}\" from project?"), path.Uri)) == DialogResult.Yes)
    {
      foreach (var code in project.GetCodes().Where(c => c.Uri is not null && path.Uri.IsBaseOf(c.Uri)).ToArray())
        project.Remove(code);
    }
  }
}
