/*
 * Base for commands that act on debugger results. They are enabled only once the active code has
 * recorded a run.
 */
using Rhino.Runtime.Code.Execution;

using RhinoCodeEditor.Debugger.Commands;

using RCE = RhinoCodeEditor.Editor.RCE;

namespace RhinoCodeEditor.Editor.Commands
{
	abstract class WithRCDResultsCommand<TRCDCommand> : WithRCDCommand<TRCDCommand> where TRCDCommand : DebuggerCommand
	{
		public override void UpdateState(RCE rce)
		{
			base.UpdateState(rce);

			var code = rce.ActiveState.ActiveCode?.Code;
			if (code != null && code.HasDebugControls)
			{
				// Uses &= so the base decision still applies: with zero recorded runs the command
				// is disabled. Without debug controls the base decision stands unchanged.
				Enabled &= ((IExecTracerResults)code.DebugControls.Results).GetRunCount() > 0;
			}

		}
	}
}
