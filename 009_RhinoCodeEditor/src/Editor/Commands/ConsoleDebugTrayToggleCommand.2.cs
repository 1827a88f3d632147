/*
 * Three editor commands that each show one debugger tray in the console: call stack, variables and
 * watch. Each passes its ConsoleTray value to the ConsoleDebugTrayToggleCommand base, which does
 * the toggling, and sets a localized title and description. The classes add no state or behaviour
 * beyond that.
 */
using Eto.Forms;

using Rhino.UI;

using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Panels;

namespace RhinoCodeEditor.Editor.Commands
{
	[CommandId("rhinocode.editor.showCallStackTray", null, Keys.None, true, false)]
	class ShowDebuggerCallStackTray : ConsoleDebugTrayToggleCommand
	{
		/// <summary>
		/// The tray value picks which console tray this command toggles.
		/// </summary>
		public ShowDebuggerCallStackTray() : base(ConsoleTray.CallStack)
		{
			Title = Rhino.UI.Localization.LocalizeString("Show Call Stack Tray", 142);
			Description = Rhino.UI.Localization.LocalizeString("Show call stack tray", 143);
		}
	}

	[CommandId("rhinocode.editor.showVariablesTray", null, Keys.None, true, false)]
	class ShowDebuggerVariablesTray : ConsoleDebugTrayToggleCommand
	{
		public ShowDebuggerVariablesTray() : base(ConsoleTray.Variables)
		{
			Title = Rhino.UI.Localization.LocalizeString("Show Variables Tray", 144);
			Description = Rhino.UI.Localization.LocalizeString("Show variables tray", 145);
		}
	}

	[CommandId("rhinocode.editor.showVariableWatchTray", null, Keys.None, true, false)]
	class ShowDebuggerVariableWatchTray : ConsoleDebugTrayToggleCommand
	{
		public ShowDebuggerVariableWatchTray() : base(ConsoleTray.Watch)
		{
			Title = Rhino.UI.Localization.LocalizeString("Show Watch Tray", 146);
			Description = Rhino.UI.Localization.LocalizeString("Show watch tray", 147);
		}
	}
}
