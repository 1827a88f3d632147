/*
 * Edits one project code item in a modal dialog built around the widget that the item's edit
 * context supplies. Each Edited event from the context re-checks its result: a failure shows the
 * message in the status tray and disables OK, and success clears the tray. The check also runs
 * once during construction. Pressing OK applies the edits and submits.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Projects;
using Rhino.UI;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Controls;

#pragma warning disable EPS05

namespace RhinoCodeEditor.Editor.Dialogs;

internal sealed class ProjectEditCodeDialog : BaseRCEDialog
{
  private readonly ITemplateEditContext _context;
  private readonly Button _okButton;
  private readonly DialogStatusTray _statusTray;

  #region methods

  public static bool Edit(RCE rce, IProject project, ProjectCode item)
  {
    // The context is disposed when Edit returns after the dialog closes, so edits must be applied
    // before that, which OnOkClicked does.
    using var ctx = item.Edit<Control>(project, rce.ActiveOptions.GetEditorTheme());
    var dialog = new ProjectEditCodeDialog(rce, ctx);
    dialog.ShowModal();
    return dialog.Canceled == false;
  }

  private ProjectEditCodeDialog(RCE rce, ITemplateEditContext ctx)
    : base(rce)
  {
    _context = ctx;

    _okButton = new Button
    {
      Text = Localization.LocalizeString("OK", 477),
      Style = "dialogs.button"
    };

    _statusTray = new DialogStatusTray(rce, false);

    // Without a title from the context, the title falls back to the localized "Edit {0}" with the
    // template's title.
    if (string.IsNullOrEmpty(_context.Title) == false)
      Title = _context.Title;

    else Title = string.Format(Localization.LocalizeString("Edit {0}", 478), ctx.Template.Title);

    MinimumSize = new Size(350, 0);

    Content = new TableLayout
    {
      Rows =
      {
        new TableLayout
        {
          Style = "dialogs.tableContent",
          Rows =
          {
            new TableRow(_context.GetWidget<Control>()) { ScaleHeight = true },
            new Panel { Height = 5 },
            _okButton
          }
        },
        _statusTray
      }
    };

    _okButton.Click += OnOkClicked;
    _context.Edited += OnContextEdited;

    UpdateStyle(rce);

    // Shows the initial validation state, so OK starts disabled if the template's starting result
    // already fails.
    OnContextEdited(_context);

    DefaultButton = _okButton;
  }

  /// <inheritdoc />
  public override void UpdateStyle(RCE rce)
  {
    _statusTray.UpdateTheme();
  }

  private void OnContextEdited(IValidatedContext context)
  {
    if (context.Result.Success)
    {
      _statusTray.Clear();
      _okButton.Enabled = true;
    }
    else
    {
      _statusTray.ShowMessage(ControlBoardMessageKind.Error, context.Result.Message);
      _okButton.Enabled = false;
    }
  }

  private void OnOkClicked(object? sender, EventArgs e)
  {
    _context.ApplyEdits();
    Submit();
  }

  #endregion
}
