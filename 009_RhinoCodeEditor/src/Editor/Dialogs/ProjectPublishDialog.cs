/*
 * Drives publishing of a project in a resizable modal dialog made of identity fields, build and
 * publish target pickers, and a row with Save and Build. Every field edit re-runs validation over
 * all three validated fields. The button row is enabled only when every result passes and both
 * target lists are initialized. Build and publish run on a worker thread and report progress back
 * through this dialog's IProgress implementation. A flag blocks closing while they run. Failures
 * are logged and shown in the status tray instead of propagating.
 */
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Projects;
using Rhino.UI;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Controls;
using RhinoCodeEditor.Themes;

#pragma warning disable EPS05

namespace RhinoCodeEditor.Editor.Dialogs;

internal sealed partial class ProjectPublishDialog : BaseRCEDialog, IProgress<ProgressReport>
{
  private readonly IProject _project;
  private readonly ProjectIdentityBox _pident;
  private readonly ProjectBuildInfoBox _pbuildInfo;
  private readonly Control _pbuttons;
  private readonly Button _saveButton;
  private readonly Button _buildButton;
  private readonly Button _publishButton;
  private readonly DialogStatusTray _statusTray;
  /// <summary>
  /// Holds the identity box and both target pickers in insertion order; OnFieldsEdited scans them
  /// and stops at the first failure.
  /// </summary>
  private readonly ICollection<IValidatedContext> _validatedFields;
  /// <summary>
  /// Set while a build or publish task is awaited; OnClosing refuses to close while it is true.
  /// </summary>
  private bool _taskInProgress;

  #region methods

  public static bool Publish(RCE rce, IProject project)
  {
    var dialog = new ProjectPublishDialog(rce, project);
    dialog.ShowModal();

    return !dialog.Canceled;
  }

  private ProjectPublishDialog(RCE rce, IProject project) : base(rce)
  {
    _saveButton = new Button
    {
      Text = Localization.LocalizeString("Save Changes", 482),
      Width = 100,
      Style = "dialogs.button"
    };

    _buildButton = new Button
    {
      Text = Localization.LocalizeString("Build Package", 483),
      Width = 100,
      Style = "dialogs.button"
    };

    _publishButton = new Button
    {
      Text = Localization.LocalizeString("Build and Publish Package", 484),
      Width = 200,
      Style = "dialogs.button",
      Enabled = false
    };

    _validatedFields = new List<IValidatedContext>();

    _project = project;

    Styles.Add<Label>("publishDialog.leftLabel", ct =>
    {
      ct.TextAlignment = TextAlignment.Left;
      ct.VerticalAlignment = VerticalAlignment.Center;
      ct.Width = 75;
    });

    Styles.Add<Label>("publishDialog.leftLabelTop", ct =>
    {
      ct.TextAlignment = TextAlignment.Left;
      ct.VerticalAlignment = VerticalAlignment.Top;
      ct.Width = 75;
    });

    _pident = new ProjectIdentityBox(m_rce, _project);
    _validatedFields.Add(_pident);

    _pbuildInfo = new ProjectBuildInfoBox(m_rce, _project);
    // Only the two target pickers take part in validation, not the whole build-info box.
    _validatedFields.Add(_pbuildInfo.BuildTargets);
    _validatedFields.Add(_pbuildInfo.PublishTargets);

    _statusTray = new DialogStatusTray(rce, true);

    // The row starts disabled; the OnFieldsEdited call at the end of the constructor decides
    // whether to enable it.
    _pbuttons = new StackLayout
    {
      Style = "dialogs.stackContent",
      HorizontalContentAlignment = HorizontalAlignment.Right,
      VerticalContentAlignment = VerticalAlignment.Center,
      Orientation = Orientation.Horizontal,
      Enabled = false,
      Items = { _saveButton, null, _buildButton }
    };

    Content = new TableLayout
    {
      Rows =
      {
        new TableRow { Cells= { _pident }, ScaleHeight = true },
        _pbuildInfo,
        _pbuttons,
        _statusTray
      }
    };

    _saveButton.Click += OnSave;
    _buildButton.Click += OnBuildClick;
    _publishButton.Click += OnPublishClick;

    // Each Edited handler discards its argument and revalidates every field, so one field passing
    // cannot clear another field's error.
    _pident.Edited += _ => OnFieldsEdited();
    _pbuildInfo.BuildTargets.Edited += _ => OnFieldsEdited();
    _pbuildInfo.PublishTargets.Edited += _ => OnFieldsEdited();

    Size = new Size(650, 550);
    MinimumSize = new Size(550, 550);
    Resizable = true;

    UpdateStyle(rce);
    OnFieldsEdited();

    DefaultButton = _buildButton;
    DefaultButton.Focus();

    Title = string.Format(Localization.LocalizeString("Publish Project", 521));

    // Runs last, after the initial validation has cleared the tray, so anything it shows there
    // stays until the next edit.
    EnsureInternetAccess(_statusTray);
  }

  public override void UpdateStyle(RCE rce)
  {
    base.UpdateStyle(rce);
    _statusTray.UpdateTheme();
    _pident.UpdateStyle(rce);
  }

  /// <summary>
  /// Build and Publish receive this dialog as their progress sink and call it from the worker
  /// thread, so the tray update is marshalled to the UI thread with Invoke.
  /// </summary>
  public void Report(ProgressReport report)
  {
    Application.Instance.Invoke(() =>
    {
      _statusTray.ShowProgress(ControlBoardMessageKind.Ok, report.Value, report.Message);
    });
  }

  /// <summary>
  /// Any close request is refused while a task runs, because the worker still uses the project and
  /// reports into this dialog's tray.
  /// </summary>
  protected override void OnClosing(CancelEventArgs e)
  {
    if (_taskInProgress)
    {
      e.Cancel = true;
      return;
    }

    base.OnClosing(e);
  }

  private void OnFieldsEdited()
  {
    // OfType<Result>() drops null results, so a field that has no result yet counts as passing. A
    // failure with an empty message disables the row but leaves the tray unchanged.
    foreach (var result in _validatedFields.Select(f => f.Result).OfType<Result>())
    {
      if (result.Success == false)
      {
        _pbuttons.Enabled = false;

        if (string.IsNullOrEmpty(result.Message) == false)
          _statusTray.ShowMessage(ControlBoardMessageKind.Error, result.Message);

        return;
      }
    }

    // Even when every result passes, Save and Build stay off until both pickers report
    // Initialized. For example, a valid identity with build targets not yet loaded leaves the row
    // disabled.
    var buildTargetsInitialized = _pbuildInfo.BuildTargets.Initialized && _pbuildInfo.PublishTargets.Initialized;

    _pbuttons.Enabled = buildTargetsInitialized;
    _statusTray.Clear();
  }

  private void OnSave(object? sender, EventArgs e)
  {
    // Submit runs only if Store succeeds. A read-only location keeps the dialog open and shows the
    // exception's own message; other errors show a generic message and are logged in full.
    try
    {
      UpdateProject();
      _project.Store();

      Submit();
    }
    catch (ProjectReadOnlyStorageException ex)
    {
      RhinoCode.Logger.Error($"Error updating project | {ex}");
      _statusTray.ShowMessage(ControlBoardMessageKind.Error, ex.Message);
    }
    catch (Exception ex)
    {
      RhinoCode.Logger.Error($"Error updating project | {ex}");
      _statusTray.ShowMessage(ControlBoardMessageKind.Error, Localization.LocalizeString("Error updating project", 487));
    }
  }

  /// <summary>
  /// As an async void handler, this method must catch everything itself. The finally block always
  /// clears the flag and re-enables the controls, even after a failure.
  /// </summary>
  private async void OnBuildClick(object? sender, EventArgs e)
  {
    try
    {
      _taskInProgress = true;

      UpdateProject();
      ToggleControls(false);

      // The target is read on the UI thread before Task.Run, so the worker never touches the
      // picker control.
      var btarget = _pbuildInfo.BuildTargets.SelectedTarget;
      // Store and Build both run off the UI thread, in that order; if Store throws, Build is
      // skipped and the exception surfaces at the await.
      Task buildTask = Task.Run(() =>
      {
        _project.Store();
        _project.Build(m_rce.LaunchOptions.EditorHost, btarget, this);
      });

      await buildTask;
    }
    catch (ProjectReadOnlyStorageException ex)
    {
      RhinoCode.Logger.Error($"Error building project | {ex}");
      _statusTray.ShowMessage(ControlBoardMessageKind.Error, ex.Message);
    }
    catch (Exception ex)
    {
      RhinoCode.Logger.Error($"Error building project | {ex}");
      _statusTray.ShowMessage(ControlBoardMessageKind.Error, ex.Message);
    }
    finally
    {
      _taskInProgress = false;
      ToggleControls(true);
    }
  }

  /// <summary>
  /// Same flow as building, but the worker stores, builds and then publishes. A throw at any step
  /// skips the steps after it, and build and publish failures are told apart in the log.
  /// </summary>
  private async void OnPublishClick(object? sender, EventArgs e)
  {
    try
    {
      _taskInProgress = true;

      UpdateProject();
      ToggleControls(false);

      var btarget = _pbuildInfo.BuildTargets.SelectedTarget;
      var ptarget = _pbuildInfo.PublishTargets.SelectedTarget;
      Task buildTask = Task.Run(() =>
      {
        _project.Store();
        _project.Build(m_rce.LaunchOptions.EditorHost, btarget, this);
        _project.Publish(m_rce.LaunchOptions.EditorHost, ptarget, this);
      });

      await buildTask;
    }
    catch (ProjectReadOnlyStorageException ex)
    {
      RhinoCode.Logger.Error($"Error building project | {ex}");
      _statusTray.ShowMessage(ControlBoardMessageKind.Error, ex.Message);
    }
    catch (ProjectBuildException ex)
    {
      RhinoCode.Logger.Error($"Error building project | {ex}");
      _statusTray.ShowMessage(ControlBoardMessageKind.Error, ex.Message);
    }
    catch (ProjectPublishException ex)
    {
      RhinoCode.Logger.Error($"Error publishing project | {ex}");
      _statusTray.ShowMessage(ControlBoardMessageKind.Error, ex.Message);
    }
    catch (Exception ex)
    {
      RhinoCode.Logger.Error($"Error building project | {ex}");
      m_rce.NotifyError(Localization.LocalizeString("Error publishing project", 488));

      _statusTray.Clear();
    }
    finally
    {
      _taskInProgress = false;
      ToggleControls(true);
    }
  }

  private void OnSelectPath(object? sender, EventArgs e)
  {
    if (RhinoCode.StorageSites.LocalSite<Form>() is { } storage)
    {
      using var ctx = storage.Open<Dialog>(this, ThemeRegistry.StorageSiteTheme);
      ctx.GetPath(Localization.LocalizeString("Select Build Path", 489));
    }

    return;
  }

  private void UpdateProject()
  {
    _pident.UpdateProject();
    _pbuildInfo.UpdateProject();
  }

  /// <summary>
  /// Locks or unlocks the identity box, the build info box and the button row together around a
  /// running task.
  /// </summary>
  private void ToggleControls(bool state)
  {
    _pident.Enabled = state;
    _pbuildInfo.Enabled = state;
    _pbuttons.Enabled = state;
  }

  #endregion
}
