/*
 * Small dialog that renames a project command: the name box starts with the command's current
 * title, and the title is written back only when Submit runs, either from Enter in the box or from
 * the button click. The caller sets the button label through SubmitButtonText.
 */
using Rhino.Runtime.Code.Platform;

namespace RhinoCodeEditor.Editor.Dialogs;

internal class ProjectEditCommandDialog : BaseRCEDialog
{
  public string SubmitButtonText
  {
    get => _submitButton.Text;
    set => _submitButton.Text = value;
  }

  private readonly TextBox _commandNameBox;
  private readonly Label _commandValidName;
  private readonly Button _submitButton;

  private readonly IProject _project;
  private readonly ProjectCode _command;

  public ProjectEditCommandDialog(RCE rce, IProject project, ProjectCode command)
    : base(rce)
  {
    Size = new(300, -1);

    _project = project;
    _command = command;
    _commandNameBox = new TextBox {
      Text = _command.Title,
      TextAlignment = TextAlignment.Center,
    };

    _commandValidName = new Label {
      TextAlignment = TextAlignment.Center,
    };

    _submitButton = new Button {
      Enabled = false
    };

    _commandNameBox.KeyDown += OnCommandNameKeyDown;
    _submitButton.Click += OnClickSubmit;
    _commandNameBox.TextChanged += OnCommandNameChanged;

    Content = new TableLayout {
      Style = "rhinocode.dialogs.tableContent",
      Rows = {
        new Label { Text = "Command Name:" },
        _commandNameBox,
        new Label { Text = "Valid Command Name:" },
        _commandValidName,
        null,
        _submitButton
      }
    };

    _commandNameBox.Focus();
  }

  /// <summary>
  /// The text is copied here rather than on each edit, so closing without submitting leaves the
  /// command's title as it was.
  /// </summary>
  protected override void Submit()
  {
    _command.Title = _commandNameBox.Text;
    base.Submit();
  }

  /// <summary>
  /// Enter submits directly and Escape is marked handled and passed to the dialog's own key
  /// handling. Tab moves focus to the submit button, and every other key falls through to normal
  /// text entry.
  /// </summary>
  void OnCommandNameKeyDown(object sender, KeyEventArgs e)
  {
    switch (e.Key)
    {
      default: return;
      case Keys.Enter: 
        e.Handled = true;
        Submit();
        return;
      case Keys.Escape:
        e.Handled = true;
        OnKeyDown(e);
        return;
      case Keys.Tab:
        e.Handled = true;
        _submitButton.Focus();
        return;
    }
  }
  void OnClickSubmit(object sender, EventArgs e)
  {
    Submit();
  }

  void OnCommandNameChanged(object sender, EventArgs e)
  {
  }
}
