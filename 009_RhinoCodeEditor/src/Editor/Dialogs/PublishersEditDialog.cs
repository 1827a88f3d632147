/*
 * Edits the list of publisher identities in a modal dialog, with a PublisherListBox beside a
 * PublisherIdentityBox that is bound to the list's selected publisher. Edits in the identity box
 * are validated. A failure shows its message and disables both the list and OK, so the selection
 * cannot move away from invalid input until it is corrected. OK saves the list, stores the configs
 * through RCE and submits. Cancel closes without saving. SelectedPublisher lets callers preselect
 * a publisher and read the choice back.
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

internal sealed class PublishersEditDialog : BaseRCEDialog
{
  private readonly PublisherListBox _publisherList;
  private readonly PublisherIdentityBox _publisherId;
  private readonly Control _pbuttons;
  private readonly Button _okButton;
  private readonly Button _cancelbutton;
  private readonly DialogStatusTray _statusTray;

  #region methods

  /// <summary>
  /// Both accessors forward to the list box in terms of PublisherIdentity, so a caller can set this
  /// before ShowModal and read it after the dialog closes.
  /// </summary>
  public PublisherIdentity? SelectedPublisher
    {
      get => _publisherList.GetIdentity();
    set => _publisherList.SetFromIdentity(value);
  }

  public PublishersEditDialog(RCE rce) : base(rce)
  {
    _publisherList = new PublisherListBox();
    _publisherId = new PublisherIdentityBox();

    _okButton = new Button
    {
      Text = Localization.LocalizeString("OK", 491),
      Width = 100,
      Style = "dialogs.button"
    };

    _cancelbutton = new Button
    {
      Style = "dialogs.button",
      Text = Localization.LocalizeString("Cancel", 687),
      Width = 80
    };

    // Binds the identity box's Publisher to the list's SelectedPublisher, so picking another entry
    // loads that entry into the fields.
    _publisherId.Bind(pid => pid.Publisher, _publisherList, pl => pl.SelectedPublisher);
    _publisherId.Edited += OnFieldEdited;

    _pbuttons = new StackLayout
    {
      Style = "dialogs.stackContent",
      HorizontalContentAlignment = HorizontalAlignment.Right,
      VerticalContentAlignment = VerticalAlignment.Center,
      Orientation = Orientation.Horizontal,
      Items = { null, _okButton, _cancelbutton }
    };

    _statusTray = new DialogStatusTray(rce, false);
    
    Content = new TableLayout
    {
      Rows =
      {
        new TableLayout
        {
          Padding = new Padding(10, 10),
          Spacing = new Size(15, 5),
          Rows =
          {
            new TableRow
            {
              ScaleHeight = true,
              Cells =
              {
                _publisherList,
                new TableCell
                {
                  ScaleWidth = true,
                  Control = new TableLayout
                  {
                    Style = "dialogs.tableLayout",
                    Rows = { _publisherId }
                  }
                }
              }
            }
          }
        },
        _pbuttons,
        _statusTray
      }
    };

    _okButton.Click += OnSave;
    _cancelbutton.Click += (s, e) => Cancel();

    Title = Localization.LocalizeString("Edit Authors", 492);
    Size = new Size(650, -1);

    UpdateStyle(rce);
    // Shows the starting validation state, so OK and the list begin disabled if the initial
    // identity already fails.
    OnFieldEdited(_publisherId);

    DefaultButton = _okButton;
    DefaultButton.Focus();
  }

  /// <inheritdoc />
  public override void UpdateStyle(RCE rce)
  {
    base.UpdateStyle(rce);
    ((IStyledControl)_publisherList).UpdateStyle(rce);
    ((IStyledControl)_publisherId).UpdateStyle(rce);
    _statusTray.UpdateTheme();
  }

  private void OnFieldEdited(IValidatedContext field)
  {
    if (field.Result.Success)
    {
      _statusTray.Clear();
      _publisherList.Enabled = true;
      _okButton.Enabled = true;
    }
    else
    {
      _statusTray.ShowMessage(ControlBoardMessageKind.Error, field.Result.Message);
      // The list is locked too, so the user must fix or undo the failing edit before selecting
      // another publisher.
      _publisherList.Enabled = false;
      _okButton.Enabled = false;
    }
  }

  private void OnSave(object? sender, EventArgs e)
  {
    // The list is saved before the configs are stored. Submit closes the dialog afterwards, and
    // SelectedPublisher still reads the list's current selection.
    _publisherList.Save();
    RCE.StoreConfigs();

    Submit();
  }

  #endregion
}
