/*
 * Edits a project code item through one dialog instance, created on the first call and reused
 * afterward, returning that dialog's Edit result.
 */
using Rhino.Runtime.Code.Platform;

namespace RhinoCodeEditor.Editor.Dialogs
{
  internal sealed partial class ProjectEditCodeDialog : BaseRCEDialog
  {
    public static bool Edit(RCE rce, IProject project, ProjectCode item)
    {
      if(projCodeEditDialog == null) projCodeEditDialog = new ProjectEditCodeDialog();
      return (projCodeEditDialog.Edit(item));
    }
    public override void UpdateStyle(RCE rce) { }
  }
}
