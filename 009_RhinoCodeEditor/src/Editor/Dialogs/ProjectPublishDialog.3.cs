using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Platform;

using System;

using Eto.Drawing;
using Eto.Forms;

using RhinoCodeEditor.Themes;

using Icons = RhinoCodeEditor.Resources.Icons;

namespace RhinoCodeEditor.Editor.Dialogs
{
  /// <summary>
  /// Defines a form design for stepping through prepping a project for publishing.
  /// </summary>
  sealed partial class ProjectPublishDialog : BaseRCEDialog, IProgress<ProgressReport>
  {
    #region Static Methods

    /// <summary>
    /// Helper triggers the publishing workflow for the given project.
    /// </summary>
    public static void Publish(RCE rce, IProject project)
    {
      // The dialog is bound to this project for its whole lifetime.
      var dialog = new ProjectPublishDialog(project);
      dialog.ShowModal(rce, showing: null);
    }

    #endregion

    #region IThemedControl Interface

    /// <inheritdoc/>
    public override void UpdateStyle(RCE rce)
    {
      // Base styling is applied first. The overrides below then replace the background.
      base.UpdateStyle(rce);

      // default(Color) is the all-zero color value. It replaces whatever background the base
      // styling applied.
      this.Background = default(Color);
      // Screens may not exist yet when styling runs early.
      Screens?.UpdateTheme();
    }

    /// <summary>
    /// IProgress callback. Each report appends one message with its percentage.
    /// </summary>
    public void Report(ProgressReport value)
    {
      this.AddProgressMessage(value.Percentage, value.Description);
    }

    #endregion
  }
}
