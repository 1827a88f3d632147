/*
 * Reuses one status dialog: PromptStatus creates it on first call, then points it at the given
 * language with a cleared list and a fresh text-box logger and shows it; OnShown hands that logger
 * to the language and starts a status update.
 */
using System;
using Eto.Forms;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodeEditor.Dialogs
{
  internal sealed partial class LanguageStatusReporter : BaseDialog
  {
    public static void PromptStatus(Window window, LanguageSpec languageSpec)
    {
      if(projStatusDialog is null)
      {
        projStatusDialog = new LanguageStatusReporter(window);
      }

      projStatusDialog.languageSpec = languageSpec;
      projStatusDialog.listItems.Clear();
      projStatusDialog.Title = Resources.Strings.RCESolutionViewDialogTitle;
      projStatusDialog.logger = new TextBoxLogger(projStatusDialog.textBox); ;
      projStatusDialog.Show();
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }
    protected override void OnShown(EventArgs e)
    {
      languageSpec.StatusLogger = this.logger;
      // The update task is discarded rather than awaited, so OnShown returns at once while output
      // streams into the text box.
      _ = languageSpec.UpdateStatusAsync();
    }

  }
}
