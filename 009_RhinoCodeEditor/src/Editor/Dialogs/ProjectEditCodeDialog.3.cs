using Rhino.Runtime.Code.Platform;


using Eto.Drawing;
using Eto.Forms;

using RhinoCodeEditor.Themes;

using Icons = RhinoCodeEditor.Resources.Icons;

namespace RhinoCodeEditor.Editor.Dialogs
{
  /// <summary>
  /// Defines a form design for editing project code file details.
  /// </summary>
  sealed class ProjectEditCodeDialog : BaseRCEDialog
  {
    #region Methods

    /// <summary>
    /// Triggers the editing process for a project.
    /// </summary>
    public static bool Edit(RCE rce, IProject project, ProjectCode item)
    {
      // Always reports that nothing was edited.
      return false;
    }

    /// <inheritdoc/>
    public override void UpdateStyle(RCE rce)
    {

    }

    #endregion
  }
}
