/*
 * Edits a project's identity in a modal dialog. A ProjectIdentityBox holds the fields, and each of
 * its edits reports a validation result. A failing result shows its message in the status tray and
 * disables the button row that holds Save, and a passing one clears the tray and re-enables it.
 * Save copies the fields into the project and submits. Edit returns true unless the dialog was
 * canceled.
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

internal sealed class ProjectEditDialog : BaseRCEDialog, IStyledControl
{
  private readonly IProject m_project;
  private readonly ProjectIdentityBox _pident;
  private readonly Control _pbuttons;
  private readonly Button _saveButton;
  private readonly DialogStatusTray _statusTray;

  #region methods

  public static bool Edit(RCE rce, IProject project)
  {
    var dialog = new ProjectEditDialog(rce, project);
    dialog.ShowModal();

    return !dialog.Canceled;
  }

  private ProjectEditDialog(RCE rce, IProject project) : base(rce)
  {
    m_rce = rce;
    m_project = project;

    _pident = new ProjectIdentityBox(m_rce, m_project);
    _pident.Edited += OnFieldEdited;

    _saveButton = new Button
    {
      Text = Localization.LocalizeString("Save Changes", 479),
      Width = 100,
      Style = "dialogs.button"
    };

    _pbuttons = new StackLayout
    {
      Style = "dialogs.stackContent",
      HorizontalContentAlignment = HorizontalAlignment.Right,
      VerticalContentAlignment = VerticalAlignment.Center,
      Orientation = Orientation.Horizontal,
      Items = { null, _saveButton }
    };

    _statusTray = new DialogStatusTray(rce, false);

    Content = new TableLayout
    {
      Rows =
      {
        _pident,
        _pbuttons,
        _statusTray
      }
    };

    _saveButton.Click += OnSave;

    Title = Localization.LocalizeString("Edit Project", 480);
    Size = new Size(550, -1);

    UpdateStyle(rce);
    // Validates the starting field values, so the Save row begins disabled when they already fail.
    OnFieldEdited(_pident);

    DefaultButton = _saveButton;
    DefaultButton.Focus();
  }

  public override void UpdateStyle(RCE rce)
  {
    base.UpdateStyle(rce);
    _statusTray.UpdateTheme();
    _pident.UpdateStyle(rce);
  }

  private void OnFieldEdited(IValidatedContext field)
  {
    if (field.Result.Success)
    {
      _statusTray.Clear();
      // The whole StackLayout is toggled; it holds only a spacer and the Save button.
      _pbuttons.Enabled = true;
    }
    else
    {
      _statusTray.ShowMessage(ControlBoardMessageKind.Error, field.Result.Message);
      _pbuttons.Enabled = false;
    }
  }

  private void OnSave(object? sender, EventArgs e)
  {
    // The box's fields reach the project only on this path; a cancel or a close skips the call.
    _pident.UpdateProject();
    Submit();
  }

  #endregion
}
