/*
 * Publishes a project through one dialog instance that is created on the first call and reused
 * afterward, returning the dialog's Publish result.
 */
using System;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Platform;

namespace RhinoCodeEditor.Editor.Dialogs
{
  internal sealed partial class ProjectPublishDialog : BaseRCEDialog, IProgress<ProgressReport>
  {
    public static bool Publish(RCE rce, IProject project)
    {
      if(projPublishDialog == null) projPublishDialog = new ProjectPublishDialog();
      return (projPublishDialog.Publish(project));
    }
    public override void UpdateStyle(RCE rce) { }
  }
}
