/*
 * Command that toggles the terminal console tray and is enabled only when the active code can run.
 */
using Eto.Forms;

using Rhino;
using Rhino.UI;

using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Panels;

using RCE = RhinoCodeEditor.Editor.RCE;

namespace RhinoCodeEditor.Editor.Commands
{
	[CommandId("rhinocode.editor.showTerminalTray", null, (Keys)51, true, false)]
	class ToggleTerminalTrayCommand : ConsoleTrayToggleCommand
	{
		public ToggleTerminalTrayCommand() : base(ConsoleTray.Terminal)
		{
			Title = Localization.LocalizeString("Show Terminal", 152);
			Description = Localization.LocalizeString("Show terminal tray", 153);
		}

		public override void UpdateState(RCE rce)
		{
			var state = rce.ActiveState;
			var code = rce.ActiveState.ActiveCode?.Code;
			// The command stays disabled while initializing or editing. In every other state it
			// needs active code whose CanExecute is true.
			switch (state.CurrentState)
			{
				case EditorState.Initializing:
				case EditorState.EditingCode:
					Enabled = false;
					break;
				default:
					Enabled = code != null && code.CanExecute;
					break;
			}
		}
	}
}
