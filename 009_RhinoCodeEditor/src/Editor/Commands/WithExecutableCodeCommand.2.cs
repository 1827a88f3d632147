/*
 * Runs the editor's code under the debugger or the profiler. Each context is created through
 * CreateContext, which calls Compute and then Propagate with the editor before handing the context
 * back. A run method then exports declarations, attaches the code to the debugger or profiler
 * window, subscribes to that window's static request event and executes the code, synchronously or
 * asynchronously. Afterwards it removes the handler and detaches.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Compilers;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Execution.Tracing;

using RhinoCodeEditor.Editor.Panels.Views;

using System;
using System.Threading.Tasks;

using Eto.Drawing;
using Eto.Forms;

using RhinoCodeEditor.Controls.Showing;
using RhinoCodeEditor.Editor.Forms.Tasks;
using RhinoCodeEditor.Editor.Data;
using RhinoCodeEditor.Editor.Panels;
using RhinoCodeEditor.Data;
using RhinoCodeEditor.Debugger;
using RhinoCodeEditor.Profiler;

namespace RhinoCodeEditor.Editor.Commands
{
  /// <summary>
  /// Defines a command that requires a check for <see cref="Code"/>
  /// readiness before the command can execute.
  /// </summary>
  abstract partial class WithExecutableCodeCommand : WithEditorReadyCommand
  {
    #region Nested Types

    protected class DebugCodeContext : ExecuteCodeContext
    {
      #region Static Methods

      public static DebugCodeContext CreateContext(RCE rce)
      {
        var context = new DebugCodeContext();
        context.Compute(rce)
               .Propagate(rce);

        return context;
      }

      #endregion

      #region Methods

      public void DebugCode()
      {
        Code.Export(Declarations);

        // Attach only acts while the debugger window is open; if it is closed, the code still
        // executes, just without debug controls added for it.
        RCD.Attach(Code);
        // DebugRequested is a static event, so this handler must be removed after the run, or it
        // would keep firing for later runs and keep this context alive.
        RCD.DebugRequested += OnDebugRunning;

        try
        {
          Code.Execute(Configure, Extend);
        }
        finally
        {
          // Runs even when Execute throws, so a failed run leaves neither the handler nor the
          // attachment behind.
          RCD.DebugRequested -= OnDebugRunning;
          RCD.Detach(Code);
        }
      }

      public async Task DebugCodeAsync()
      {
        Code.Export(Declarations);

        RCD.Attach(Code);
        RCD.DebugRequested += OnDebugRunning;

        try
        {
          await Code.ExecuteAsync(Configure, Extend);
        }
        finally
        {
          // The finally block only runs once the awaited execution completes, so the handler stays
          // subscribed for the whole asynchronous run.
          RCD.DebugRequested -= OnDebugRunning;
          RCD.Detach(Code);
        }
      }

      #endregion
    }

    protected class ProfileCodeContext : ExecuteCodeContext
    {
      #region Static Methods

      public static ProfileCodeContext CreateContext(RCE rce)
      {
        var context = new ProfileCodeContext();
        context.Compute(rce)
               .Propagate(rce);

        return context;
      }

      #endregion

      #region Methods

      public void ProfileCode()
      {
        Code.Export(Declarations);

        // Same sequence as debugging, against the profiler window: Attach only acts when it is
        // open, and the static ProfileRequested handler is removed in the finally block.
        RCP.Attach(Code);
        RCP.ProfileRequested += OnProfileRunning;

        try
        {
          Code.Execute(Configure, Extend);
        }
        finally
        {
          RCP.ProfileRequested -= OnProfileRunning;
          RCP.Detach(Code);
        }
      }

      public async Task ProfileCodeAsync()
      {
        Code.Export(Declarations);

        RCP.Attach(Code);
        RCP.ProfileRequested += OnProfileRunning;

        try
        {
          await Code.ExecuteAsync(Configure, Extend);
        }
        finally
        {
          RCP.ProfileRequested -= OnProfileRunning;
          RCP.Detach(Code);
        }
      }

      #endregion
    }
    #endregion
  }
}
