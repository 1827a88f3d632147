/*
 * Shows the options dialog modally through one reused instance, clearing and rebuilding its option
 * items from the given editor on every call.
 */
namespace RhinoCodeEditor.Editor.Dialogs
{
  internal sealed partial class EditorOptionsDialog : BaseOptionsDialog
  {
    public static void ShowDialog(RCE rce)
    {
      if(editorOptionsDialog is null)
      {
        editorOptionsDialog = new EditorOptionsDialog(rce);
      }

      editorOptionsDialog.optionsControl.optionItems.Clear();
      editorOptionsDialog.optionsControl.Initialize(rce);
      editorOptionsDialog.ShowModal(rce);
    }
  }
}
