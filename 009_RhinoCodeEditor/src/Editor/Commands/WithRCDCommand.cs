/*
 * Base for editor commands that wrap a debugger command of type TRCDCommand.
 */
using RhinoCodeEditor.Debugger;
using RhinoCodeEditor.Debugger.Commands;

namespace RhinoCodeEditor.Editor.Commands
{
	abstract class WithRCDCommand<TRCDCommand> : WithCodeCommand where TRCDCommand : DebuggerCommand
	{
		protected TRCDCommand m_command;

		/// <summary>
		/// Finds the matching debugger command by type and copies its title, tooltip, icon and
		/// shortcut, so both commands look the same.
		/// </summary>
		public WithRCDCommand()
		{
			m_command = RCD.Find<TRCDCommand>();
			Title = m_command.Title;
			Description = m_command.ToolTip;
			IconId = m_command.IconId;
			Shortcut = m_command.Shortcut;
		}
	}
}
