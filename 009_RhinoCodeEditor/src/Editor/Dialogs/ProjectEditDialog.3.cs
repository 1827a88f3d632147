using Rhino.Runtime.Code.Platform;


using Eto.Drawing;
using Eto.Forms;

using RhinoCodeEditor.Themes;

using Icons = RhinoCodeEditor.Resources.Icons;

namespace RhinoCodeEditor.Editor.Dialogs
{
  /// <summary>
  /// Defines a form design for editing project details.
  /// </summary>
  sealed partial class ProjectEditDialog : BaseRCEDialog, IStyledControl
  {
    #region Methods

    /// <summary>
    /// Triggers the editing process for a project.
    /// </summary>
    public static bool Edit(RCE rce, IProject project)
    {
      // Always returns false, so callers see the project as not edited.
      return false;
    }

    /// <inheritdoc/>
    public override void UpdateStyle(RCE rce)
    {

    }
    #endregion
  }
}
