/*
 * Editor command that clears the recorded debugger results of the active code.
 */
using Eto.Forms;

using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Debugger;
using RhinoCodeEditor.Debugger.Commands;

using RCE = RhinoCodeEditor.Editor.RCE;
using RCDResetResultsCommand = RhinoCodeEditor.Debugger.Commands.ResetResultsCommand;

namespace RhinoCodeEditor.Editor.Commands
{
	[CommandId("rhinocode.editor.resetDebuggerResults", null, Keys.None, true, true)]
	class ResetResultsCommand : WithRCDResultsCommand<RCDResetResultsCommand>
	{
		public override async Task ExecuteWith(RCE rce)
		{
			var code = rce.ActiveState.ActiveCode?.Code;
			// Active code may be absent, and only code with debug controls holds results to reset,
			// so anything else is a no-op.
			if (code != null && code.HasDebugControls)
			{
				code.DebugControls.Reset();
			}
		}
	}
}
