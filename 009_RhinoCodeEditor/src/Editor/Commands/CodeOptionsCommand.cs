/*
 * Opens the language options dialog for the active script's language. It does nothing when no
 * script is active or its language is not an ILanguage, and it completes synchronously.
 */
using Rhino.Runtime.Code.Languages;
using Rhino.UI;

using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Dialogs;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.languageOptions", (Keys)0x0058 | Keys.Shift, true, true)]
internal sealed class CodeOptionsCommand : WithCodeCommand
{
	public CodeOptionsCommand()
	{
		Title = Localization.LocalizeString("Language Options", 271);
		Description = Localization.LocalizeString("Open language options dialog", 272);
	}

	public override Task ExecuteWith(RCE rce)
	{
		if (rce.ActiveState.ActiveCode is { } state
			&& state.Code.Language is ILanguage language)
		{
			LanguageOptionsDialog.ShowDialog(rce, language.Id);
		}

		return Task.CompletedTask;
	}
}
