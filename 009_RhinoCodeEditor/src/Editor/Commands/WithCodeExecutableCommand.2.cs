/*
 * Runs the editor's code under a debugger or profiler on a background task. CreateContext builds a
 * context around a new evaluator named after the script panel and writing to the library's output
 * writer. The Async method records the caller's synchronization context and starts the run on a
 * long-running task. That task reads the selected or full editor text on the recorded context,
 * then hands it to the evaluator.
 */
using System.Threading;
using System.Threading.Tasks;

namespace RhinoCodeEditor.Editor.Commands
{
  internal abstract partial class WithCodeExecutableCommand : WithEditorReadyCommand
  {
    protected partial class DebugCodeContext : ExecuteCodeContext
    {
      public static DebugCodeContext CreateContext(RCE rce, RCEState.StateCode stateCode)
      {
        // Creation is refused for the Abort and Faulted states checked here: a debug assertion
        // fires and null is returned, so callers must expect no context.
        if(stateCode.Equals(RCEState.StateCode.Abort, RCEState.StateCode.Faulted))
        {
          System.Diagnostics.Debug.Fail("sender should be inhibited");
          return default;
        }

        // Each context gets its own cancellation source, so cancelling one run does not cancel
        // another.
        var compiler = new BraveCodeEvaluator(rce.StateArea)
        {
          Name = RCE.CurrentContext.StateInfo.ScriptPanelTitle,
          Canceler = new CancellationTokenSource(),
          StandardOut = RCELanguageLibrary.Library.OutputWriter,
        };
        return new DebugCodeContext(RCE.CurrentContext, compiler);
      }
      public void DebugCode()
      {
        // An Offline evaluator skips the run entirely, including the text read and the property
        // notification.
        if(!compiler.Compiler.State.Equals(RCEState.StateCode.Offline))
        {
          SendOrPostCallback readEditor = delegate
          {
            // A non-empty selection wins: with text "abcd", start 1 and length 2 the run gets
            // "bc"; with length 0 Substring yields "" and the whole text is used.
            lastText =
               RCE.CurrentContext.EditorTextBox.Text.Substring(
                 RCE.CurrentContext.EditorTextBox.SelectionStart,
                 RCE.CurrentContext.EditorTextBox.SelectionLength) is string subString &&
              subString.Length > 0 ? subString :
                RCE.CurrentContext.EditorTextBox.Text;
            sender.OnPropertyChanged(new StateChangedEventArgs(State.Translation));
          };
          // Send blocks until the read finishes on the captured context, so lastText is set before
          // the evaluator uses it; with no captured context the read runs on the worker thread
          // itself.
          if(uiSyncContext != null) uiSyncContext.Send(readEditor, null); else readEditor(null);

          compiler.Debug(lastText, compiler.Compiler.FileName, emitFile: true, out _);
        }
      }
      public Task DebugCodeAsync()
      {
        // Captured on the calling thread before the task starts, because the worker thread would
        // not see this context.
        uiSyncContext = SynchronizationContext.Current;
        return Task.Factory.StartNew(delegate { DebugCode(); }, TaskCreationOptions.LongRunning);
      }
      private SynchronizationContext uiSyncContext;
    }
    protected partial class ProfileCodeContext : ExecuteCodeContext
    {
      public static ProfileCodeContext CreateContext(RCE rce, RCEState.StateCode stateCode)
      {
        if(stateCode.Equals(RCEState.StateCode.Abort, RCEState.StateCode.Faulted))
        {
          System.Diagnostics.Debug.Fail("sender should be inhibited");
          return default;
        }

        var compiler = new BraveCodeEvaluator(rce.StateArea)
        {
          Name = RCE.CurrentContext.StateInfo.ScriptPanelTitle,
          Canceler = new CancellationTokenSource(),
          StandardOut = RCELanguageLibrary.Library.OutputWriter,
        };
        return new ProfileCodeContext(RCE.CurrentContext, compiler);
      }
      public void ProfileCode()
      {
        // Same flow as DebugCode, but the text goes to Profile instead of Debug.
        if(!compiler.Compiler.State.Equals(RCEState.StateCode.Offline))
        {
          SendOrPostCallback readEditor = delegate
          {
            lastText = 
               RCE.CurrentContext.EditorTextBox.Text.Substring(
                  RCE.CurrentContext.EditorTextBox.SelectionStart,
                  RCE.CurrentContext.EditorTextBox.SelectionLength) is string subString &&
               subString.Length > 0 ? subString :
                 RCE.CurrentContext.EditorTextBox.Text;
            sender.OnPropertyChanged(new StateChangedEventArgs(State.Translation));
          };
          if(uiSyncContext != null) uiSyncContext.Send(readEditor, null); else readEditor(null);

          compiler.Profile(lastText, compiler.Compiler.FileName, emitFile: true, out _);
        }
      }
      public Task ProfileCodeAsync()
      {
        uiSyncContext = SynchronizationContext.Current;
        return Task.Factory.StartNew(delegate { ProfileCode(); }, TaskCreationOptions.LongRunning);
      }
      private SynchronizationContext uiSyncContext;
    }
  }
}
