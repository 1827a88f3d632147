/*
 * Moves a script to a new position in the active state's list, using the code id and the before
 * and after indices carried in CodeReorderArgs.
 */
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Dialogs;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.reorderCode", Keys.None, true, false)]
internal sealed class CodeReorderCommand : WithCodeCommand, ICommandWithArgs<CodeReorderCommand.CodeReorderArgs>
{
	public readonly struct CodeReorderArgs
	{
		public Guid TargetCodeId { get; }
		public int BeforeIndex { get; }
		public int AfterIndex { get; }

		public CodeReorderArgs(Guid id, int beforeIndex, int afterIndex)
		{
			TargetCodeId = id;
			BeforeIndex = beforeIndex;
			AfterIndex = afterIndex;
		}
	}

	/// <summary>
	/// Without an initializer this holds default(StateScope), unlike the other commands that list
	/// change flags.
	/// </summary>
	public override StateScope StateScope { get; protected set; }

	public override Task ExecuteWith(RCE rce)
	{
		// Acts only when arguments were supplied through Execute(CodeReorderArgs); a plain Execute
		// has nothing to reorder.
		if (((ICommandWithArgs<CodeReorderArgs>)this).Arguments is { } codeReorderArg)
			rce.ActiveState.ReorderCode(codeReorderArg.TargetCodeId, codeReorderArg.BeforeIndex, codeReorderArg.AfterIndex);

		return Task.CompletedTask;
	}

#region Fields

	CodeReorderArgs? ICommandWithArgs<CodeReorderArgs>.Arguments { get; set; }

	public void Execute(CodeReorderArgs args)
	{
		using (new ArgsProvider<CodeReorderArgs>(this, args))
			Execute();
	}

#endregion
}
