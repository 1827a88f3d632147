/*
 * Edits a project through one dialog instance, created on the first call and reused later,
 * returning that dialog's Edit result.
 */
using Rhino.Runtime.Code.Platform;

namespace RhinoCodeEditor.Editor.Dialogs
{
  internal sealed partial class ProjectEditDialog : BaseRCEDialog, IStyledControl
  {
    public static bool Edit(RCE rce, IProject project)
    {
      if(projEditDialog == null) projEditDialog = new ProjectEditDialog();
      return (projEditDialog.Edit(project));
    }
    public override void UpdateStyle(RCE rce) { }
  }
}
