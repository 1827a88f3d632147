/*
 * Enables debugger control commands only while code is being debugged and execution is paused.
 */
using RhinoCodeEditor.Debugger.Commands;

using RCE = RhinoCodeEditor.Editor.RCE;

namespace RhinoCodeEditor.Editor.Commands
{
	abstract class WithRCDControlsCommand<TRCDCommand> : WithRCDCommand<TRCDCommand> where TRCDCommand : DebuggerCommand
	{
		public override void UpdateState(RCE rce)
		{
			var state = rce.ActiveState;
			var changed = state.CurrentStateChange;

			if (state.CurrentState == EditorState.DebuggingCode)
			{
				// A Paused change enables the command, Changed or Stopped disables it, and any
				// other change leaves Enabled as it was. In every state other than debugging the
				// command is disabled.
				switch (changed.DebuggerChange)
				{
					case RCEState.DebuggerStateChange.Paused:
						Enabled = true;
						break;
					case RCEState.DebuggerStateChange.Changed:
					case RCEState.DebuggerStateChange.Stopped:
						Enabled = false;
						break;
				}

				return;
			}

			Enabled = false;
		}
	}
}
