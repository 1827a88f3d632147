using Eto.Forms;

using RhinoCodeEditor.Editor.Forms.Sections;

namespace RhinoCodeEditor.Editor.Dialogs
{
  /// <summary>
  /// Dialog that houses all editor options.
  /// </summary>
  class EditorOptionsDialog : BaseRCEDialog
  {
    #region Methods

    /// <summary>
    /// The rce argument is not passed on, so the dialog opens modally with no owner.
    /// </summary>
    public static void ShowDialog(RCE rce)
    {
      var dialog = new EditorOptionsDialog();
      dialog.ShowModal();
    }

    #endregion
  }
}
