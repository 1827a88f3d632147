/*
 * Builds the New command's picker and the two kinds of command it offers. There is one entry per
 * editable registered language that makes an empty script, plus one per script template and per
 * queried template. Picking a language entry waits for that language, asks the latest matching
 * language for new code and adds it to the active state. Picking a template entry waits the same
 * way, creates code from the template and opens it. It then converts indentation to tabs when the
 * language's editor options turn whitespace indentation off. Failures are logged and shown as
 * notices instead of propagating.
 */
using System.Collections;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Languages;
using Rhino.UI;

using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Collections;
using RhinoCodeEditor.Extensions;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.newCode", Keys.N, true, true)]
internal sealed class CodeNewCommand : WithEditorReadyNotEmbeddedCommand
{
	public CodeNewCommand()
	{
		Title = Localization.LocalizeString("New", 445);
		Description = Localization.LocalizeString("Edit new script", 251);
	}

	// Prompt user to select language and template to start a new script
	public override async Task ExecuteWith(RCE rce)
	{
		// Language entries are cast to the shared base type so they can be concatenated with the
		// template entries. Script templates get an empty group, while queried templates are
		// grouped under the templates' title. The descending sort with LanguageSpecComparer puts
		// Python entries first and, within one family, higher versions before lower ones.
		var commands =
			RCE.EditableRegisteredLanguages
				.Select(l => new CodeNewOfLanguageCommand(l.Id))
				.OfType<BaseCodeOfLangInitCommand>()
				.Concat(
					rce.Browser.Templates.ScriptTemplates
						.Select(t => new CodeNewOfTemplateCommand(t, string.Empty, GetTemplateDescription(t))))
				.Concat(
					rce.Browser.Templates.QueryTemplates()
						.Select(t => new CodeNewOfTemplateCommand(t, rce.Browser.Templates.Title, GetTemplateDescription(t))))
				.OrderByDescending(i => i.LanguageSpec, new LanguageSpecComparer());

		await rce.PromptPickDynamicCommandAsync(commands);
	}

	private static string GetTemplateDescription(Template template)
	{
		// Uses the title of the latest registered language matching the template's spec; when none
		// matches, the description falls back to printing the raw spec.
		if (RhinoCode.Languages.QueryRegistered().QueryLatest(template.LanguageSpec) is { } entry)
		{
			var title = entry.Id.GetTitle();
			return string.Format(Localization.LocalizeString("Create new {0} script from template", 631), title);
		}

		return string.Format(Localization.LocalizeString("Create new script from template ({0})", 632), template.LanguageSpec);
	}

	private sealed class LanguageSpecComparer : IComparer<LanguageSpec>
	{
		/// <summary>
		/// Python compares greater than any other family, so the descending sort lists it first.
		/// Two specs of the same family compare by version, e.g. a Python 3 spec compares greater
		/// than a Python 2 spec and is listed earlier.
		/// </summary>
		int IComparer<LanguageSpec>.Compare(LanguageSpec x, LanguageSpec y)
		{
			// Same family -> sort by version
			if (x.Taxon.Family == y.Taxon.Family)
				return x.Version.CompareTo(y.Version);

			// Python first, then the rest
			if (x.Taxon.Family is "python")
				return 1;

			return -1;
		}
	}
}

internal sealed class CodeNewOfLanguageCommand : BaseCodeOfLangInitCommand
{
	public CodeNewOfLanguageCommand(LanguageIdentity identity)
		: base(identity)
	{
		var title = identity.GetTitle();
		Title = string.Format(Localization.LocalizeString("New {0}", 633), title);
		Description = string.Format(Localization.LocalizeString("Create new empty {0} script", 255), title);

		IconId = ThemeRegistry.ActiveTheme.GetIconId(identity);
	}

	public override async Task ExecuteWith(RCE rce)
	{
		// The lookup runs only after this wait; a language that still cannot be found leads to a
		// notice, not an exception.
		await rce.WaitLanguageReadyAsync(LanguageSpec);

		if (RhinoCode.Languages.QueryLatest(LanguageSpec) is { } language)
		{
			try
			{
				var code = language.CreateCode();
				rce.ActiveState.AddCode(code, AddOptions.Default);
			}
			catch (Exception ex)
			{
				// Any exception from creating or adding the code is logged with the language id
				// and the full exception, while the user sees only a short localized error.
				RhinoCode.Logger.Error($"Error creating new code of \"{language.Id}\" | {ex}");
				rce.NotifyError(Localization.LocalizeString("Error creating new code ", 256));
			}
		}
		else
		{
			// cannot create new code for registered language without plugin loaded
			rce.NotifyMissingLanguage(LanguageSpec);
		}
	}
}

internal sealed class CodeNewOfTemplateCommand : BaseCodeOfLangInitCommand
{
	public Template Template { get; }

	public CodeNewOfTemplateCommand(Template template, string group, string description)
		: base(template.LanguageSpec)
	{
		Template = template;

		Title = Template.Title;
		Description = description;
		// Group is the templates' title for queried templates and empty for script templates, as
		// passed in by CodeNewCommand.
		Group = group;

		IconId = ThemeRegistry.ActiveTheme.GetIconId(template.LanguageSpec);
	}

	public override async Task ExecuteWith(RCE rce)
	{
		await rce.WaitLanguageReadyAsync(Template);

		try
		{
			var code = Template.CreateCode();

			OpenCode(rce, code);

			// Tab conversion applies only to languages edited in the code editor and only when
			// their options disable whitespace indentation. It runs after OpenCode and targets the
			// new code by its Id through the registered ConvertIndentationToTabsCommand.
			if (EditorKind.CodeEditor == code.Language.Capabilities.EditorKind)
			{
				var options = rce.ActiveOptions.GetEditorOptions(code.Language.Id);
				if (options.WhiteSpaceIndent == false)
				{
					var cmd = rce.ActiveCommands.Find<ConvertIndentationToTabsCommand>();
					cmd.Execute(new CodeIdArgs(code.Id));
				}
			}
		}
		catch (CodeLanguageNotFoundException)
		{
			// A missing language is caught separately so the user gets the missing-language notice
			// for the template's spec instead of the generic error.
			RhinoCode.Logger.Error("Error creating code. Code language not found");
			rce.NotifyMissingLanguage(LanguageSpec);
		}
		catch (Exception ex)
		{
			RhinoCode.Logger.Error($"Error creating code | {ex}");
			rce.NotifyError(Localization.LocalizeString("Error creating script", 259));
		}
	}
}
