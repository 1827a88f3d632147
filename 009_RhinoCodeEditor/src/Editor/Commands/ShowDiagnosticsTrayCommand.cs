/*
 * Command that toggles the diagnostics console tray, shown to users as the Problems tray, through
 * the ConsoleTrayToggleCommand base.
 */
using Eto.Forms;
using Rhino.UI;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Panels;

namespace RhinoCodeEditor.Editor.Commands
{
	[CommandId("rhinocode.editor.showDiagnosticsTray", null, (Keys)40, true, false)]
	class ToggleDiagnosticsTrayCommand : ConsoleTrayToggleCommand
	{
		public ToggleDiagnosticsTrayCommand() : base(ConsoleTray.Diagnostics)
		{
			Title = Localization.LocalizeString("Show Problems Tray", 148);
			Description = Localization.LocalizeString("Show problems tray", 149);
		}
	}
}
