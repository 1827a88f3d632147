/*
 * Base for editor commands that execute the active script; the command is enabled only while code
 * is being edited and that code can run. Each nested context wraps one execution. Construction
 * captures the active code, clears the terminal, dismisses notifications and may store modified
 * code. RestoreCode or RestoreCodeAsync then resolves packages, and RunCode, DebugCode or
 * ProfileCode executes with the terminal's output and error streams. Dispose sends a run telemetry
 * event and drops the references. Failures during restore and execution are logged and reported as
 * editor notifications, not rethrown.
 */
using System;
using System.Threading.Tasks;
using Rhino;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Storage;
using Rhino.UI;
using RhinoCodeEditor.Controls;
using Eto.Forms;

namespace RhinoCodeEditor.Editor.Commands;

internal abstract class WithExecutableCodeCommand : WithEditorReadyCommand
{

  /// <summary>
  /// Enabled only in EditingCode, when the active code reports CanRun and, if the active project
  /// holds an entry with the same Id, that entry also allows execution; every other listed state
  /// disables the command.
  /// </summary>
  public override void UpdateState(RCE rce) {
    switch (rce.ActiveState.CurrentState) {
      case RCEState.State.Initializing:
      case RCEState.State.Idling:
        Enabled = false;
        break;
      case RCEState.State.EditingCode:
        var canRun = false;
        var stateCode = rce.ActiveState.ActiveCode;
        if (stateCode is not null) {
          var code = stateCode.Code;
          canRun = code.CanRun;
          // With no project, or no matching entry, canRun stays the code's own CanRun value.
          var projCode = rce.ActiveState.ActiveProject?.Project.Find(code.Id);
          if (projCode is not null) {
            canRun &= projCode.CanExecute;
          }
        }

        Enabled = canRun;
        break;
      case RCEState.State.RestoringCode:
      case RCEState.State.PlayingCode:
      case RCEState.State.PlayingForeverCode:
      case RCEState.State.DebuggingCode:
      case RCEState.State.ProfilingCode:
        Enabled = false;
        break;
    }
  }

  /// <summary>
  /// Returns true only for non-async code; it is virtual so derived commands can decide otherwise.
  /// </summary>
  protected virtual bool IsAsyncEnabled(bool async) =>
    !async;

  // Helper for executing code
  // Intended for one-time usage for running/debugging/profiling
  protected class ExecuteCodeContext : System.IDisposable
  {
    /// <summary>
    /// When the constructor returns early for lack of active code, these stay null or default and
    /// IsValid stays false; each public run or restore method checks IsValid first.
    /// </summary>
    protected RCE _rce;
    protected RCEState.StateCode _stateCode;
    protected RCEState.State _toState;
    protected IPlatform _platform;
    protected object _undoHandle;
    protected string _taxonId;
    /// <summary>
    /// Editor option read once at construction and passed to both terminal streams of every
    /// execution.
    /// </summary>
    protected bool _platformWrite;

    /// <summary>
    /// True only when an active code existed at construction.
    /// </summary>
    public bool IsValid { get; }

    public bool IsAsync { get; }

    public Rhino.Runtime.Code.Code Code =>
      _stateCode.Code;

    /// <summary>
    /// Plain runs move the editor into PlayingCode; the debug and profile contexts pass their own
    /// target states.
    /// </summary>
    public static ExecuteCodeContext CreateContext(RCE rce) =>
      new ExecuteCodeContext(rce, RCEState.State.PlayingCode);

    protected ExecuteCodeContext(RCE rce, RCEState.State toState) {
      if (rce is null)
        throw new System.ArgumentNullException(nameof(rce));

      var stateCode = rce.ActiveState.ActiveCode;
      if (stateCode is null) {
        rce.NotifyError(Localization.LocalizeString("No active codes to run", 48));
        return;
      }

      _rce = rce;
      _stateCode = stateCode;
      _toState = toState;
      IsAsync = _stateCode.Code.CheckAsync().IsAsyncOrDefault(false);
      IsValid = true;

      // Output from earlier runs is cleared before this run writes anything.
      _rce.Console.Terminal.ClearContents();
      _rce.ActiveState.DismissNotification();

      _taxonId = _stateCode.Code.Language.Id.Taxon.Id;
      _platformWrite = _rce.Options.PlatformWrite;

      // Code is stored only when save-on-execute is on and the code is Modified; the run contexts
      // later set SaveCode to false, so this is the only save on this path.
      var saveOnExecute = rce.Options.SaveonExecute;
      var storedStatus = _stateCode.Code.StoredStatus;
      if (saveOnExecute && (storedStatus == StorageStatus.Modified))
        _stateCode.Code.Store();
    }

    /// <summary>
    /// Restores only while the restore status is still Unknown, so a call after a completed restore
    /// does nothing; errors are logged and shown, not thrown.
    /// </summary>
    public void RestoreCode() {
      if (!IsValid)
        return;

      if (_stateCode.Code.RestoredStatus == Code.RestoreStatus.Unknown) {
        try {
          _stateCode.Code.RestorePackages();
        }
        catch (Exception e) {
          RhinoCode.Logger.Error($"Error restoring packages | {e}");
          _rce.NotifyError(Localization.LocalizeString("Error restoring packages", 49));
        }
      }
    }

    public async Task RestoreCodeAsync() {
      if (!IsValid)
        return;

      if (_stateCode.Code.RestoredStatus == Code.RestoreStatus.Unknown) {
        try {
          // The restore notification waits half a second, so a restore that finishes sooner never
          // shows it; the timer stops after firing once, or in the finally block when restore
          // ends.
          var tm = new UITimer() {
            Interval = 0.5f
          };
          tm.Elapsed += (s, e) => {
            _rce.ActiveState.TriggerBeginRestore(_stateCode);
            tm.Stop();
          };
          tm.Start();
          try {
            // Restoring on a thread-pool thread leaves the UI thread free, so the timer can still
            // fire during a long restore.
            await Task.Run(() => _stateCode.Code.RestorePackages());
          }
          finally {
            tm.Stop();
          }
        }
        catch (Exception e) {
          RhinoCode.Logger.Error($"Error restoring packages | {e}");
          _rce.NotifyError(Localization.LocalizeString("Error restoring packages", 50));
        }
      }
    }

    /// <summary>
    /// Execution is bracketed by TriggerBeginExecute and TriggerEndExecute; the finally block fires
    /// the end trigger even when Run or storage throws.
    /// </summary>
    public void RunCode() {
      if (!IsValid)
        return;

      try {
        _rce.ActiveState.TriggerBeginExecute(_toState, _stateCode);
        // Both streams are disposed when Run returns, before the end trigger fires.
        using (var outputStream = _rce.Console.Terminal.GetOutputStream(_platformWrite))
        using (var errorStream = _rce.Console.Terminal.GetErrorStream(_platformWrite)) {
          var code = _stateCode.Code;
          // The run restores packages itself and allows document undo; saving is off because the
          // constructor already stored modified code.
          var runCtx = new RunContext("Run Script (" + _stateCode.Code.Title + ")") {
            SaveCode = false,
            RestorePackages = true,
            AllowDocumentUndo = true,
            OutputStream = outputStream,
            ErrorStream = errorStream,
          };
          // Sets the C# allowOptimize run option to false for this run.
          runCtx.Options["csharp.allowOptimize"] = false;

          code.Run(runCtx);
        }
      }
      catch (StorageException e) {
        // Storage failures get a save-specific message; any other exception goes to the
        // execute-error notification along with the code.
        RhinoCode.Logger.Error($"Error occured saving code before execution | {e}");
        _rce.NotifyError(Localization.LocalizeString("Error occured saving script before running", 51));
      }
      catch (Exception e) {
        RhinoCode.Logger.Error($"Error executing code | {e}");
        _rce.NotifyExecuteError(_stateCode.Code, e);
      }
      finally {
        _rce.ActiveState.TriggerEndExecute(_stateCode);
      }
    }

    /// <summary>
    /// Same logic on a thread-pool thread; the task completes after the end trigger has fired.
    /// </summary>
    public Task RunCodeAsync() =>
      Task.Run(() => RunCode());

    /// <summary>
    /// Calls the virtual hook first, sends telemetry tagged with the language taxon only when the
    /// code resolves a platform, then clears references.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      if (_stateCode is not null && _stateCode.Code.CheckPlatform().GetPlatform(out var platform))
        platform.Telemetry?.Send("run", _taxonId);
      _rce = null;
      _stateCode = null;
      _platform = null;
      _undoHandle = null;
    }

    protected virtual void Dispose(bool disposing) { }
  }

  protected class DebugCodeContext : ExecuteCodeContext
  {
    public static DebugCodeContext CreateContext(RCE rce) =>
      new DebugCodeContext(rce);

    /// <summary>
    /// Code without debug controls is rejected when the context is created rather than when
    /// DebugCode runs.
    /// </summary>
    private DebugCodeContext(RCE rce) : base(rce, RCEState.State.DebuggingCode) {
      if (_stateCode.Code.DebugControls is null)
        throw new System.Exception("Code does not have debug controls");
    }


    /// <summary>
    /// Unlike RunCode, no begin or end execute trigger is fired here; a DebugStopException counts
    /// as a manual stop and is only logged.
    /// </summary>
    public void DebugCode() {
      if (!IsValid)
        return;

      try {
        using (var outputStream = _rce.Console.Terminal.GetOutputStream(_platformWrite))
        using (var errorStream = _rce.Console.Terminal.GetErrorStream(_platformWrite)) {
          var code = _stateCode.Code;
          // Same settings as a plain run, without a title or the C# option.
          var dbgCtx = new DebugContext() {
            SaveCode = false,
            RestorePackages = true,
            AllowDocumentUndo = true,
            OutputStream = outputStream,
            ErrorStream = errorStream
          };
          code.Debug(dbgCtx);
        }
      }
      catch (DebugStopException) {
        RhinoCode.Logger.Info("Debugging stopped manually");
      }
      catch (StorageException e) {
        RhinoCode.Logger.Error($"Error occured saving code before debugging | {e}");
        _rce.NotifyError(Localization.LocalizeString("Error occured saving script before debugging", 53));
      }
      catch (Exception e) {
        RhinoCode.Logger.Error($"Error debugging code | {e}");
        _rce.NotifyExecuteError(_stateCode.Code, e);
      }
      finally {
        RhinoCode.Logger.Info("Debugging ended");
      }
    }

    public Task DebugCodeAsync() =>
      Task.Run(() => DebugCode());
  }

  protected class ProfileCodeContext : ExecuteCodeContext
  {
    public static ProfileCodeContext CreateContext(RCE rce) =>
      new ProfileCodeContext(rce);

    /// <summary>
    /// Code without a profiler is rejected when the context is created.
    /// </summary>
    private ProfileCodeContext(RCE rce) : base(rce, RCEState.State.ProfilingCode) {
      if (_stateCode.Code.Profiler is null)
        throw new System.Exception("Code does not have profiler");
    }

    /// <summary>
    /// A DebugStopException ends profiling with an info notification instead of an error; the
    /// catches otherwise mirror DebugCode, without a final log line.
    /// </summary>
    public void ProfileCode() {
      if (!IsValid)
        return;

      try {
        using (var outputStream = _rce.Console.Terminal.GetOutputStream(_platformWrite))
        using (var errorStream = _rce.Console.Terminal.GetErrorStream(_platformWrite)) {
          var code = _stateCode.Code;
          var profCtx = new ProfileContext() {
            SaveCode = false,
            RestorePackages = true,
            AllowDocumentUndo = true,
            OutputStream = outputStream,
            ErrorStream = errorStream
          };
          code.Profile(profCtx);
        }
      }
      catch (DebugStopException) {
        RhinoCode.Logger.Info("Profiling stopped");
        _rce.NotifyInfo(Localization.LocalizeString("Profiling stopped", 55));
      }
      catch (StorageException storageEx) {
        RhinoCode.Logger.Error($"Error occured saving code before profiling | {storageEx}");
        _rce.NotifyError(Localization.LocalizeString("Error occured saving script before profiling", 56));
      }
      catch (Exception ex) {
        RhinoCode.Logger.Error($"Error profiling code | {ex}");
        _rce.NotifyExecuteError(_stateCode.Code, ex);
      }
    }

    public Task ProfileCodeAsync() =>
      Task.Run(() => ProfileCode());
  }
}
