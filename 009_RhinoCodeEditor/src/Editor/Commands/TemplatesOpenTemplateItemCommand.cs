/*
 * Opens the selected template itself for editing, as opposed to creating a new script from it. The
 * command waits for the template's language to be ready, then opens it without adding it to the
 * recent list. Opening failures are logged and shown as an error notification.
 */
using System.Threading.Tasks;
using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.UI;
using RhinoCodeEditor.Editor.Panels.Browsers;

namespace RhinoCodeEditor.Editor.Commands;

using Attributes;
using Controls;

[CommandId("editor.templatesOpenTemplateItem", addToMenu: false)]
internal sealed class TemplatesOpenTemplateItemCommand : WithExplorerCommand
{
	public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.BrowserSelectionChanged;
	
	public TemplatesOpenTemplateItemCommand()
	{
		Title = Localization.LocalizeString("Open Selected Template", 114);
		Description = Localization.LocalizeString("Open selected template to edit", 115);
	}

	public override async Task ExecuteWith(RCE rce)
	{
		if (rce.Browser.Templates.TryGetSelectedCode(out Template? item))
		{
			// The wait sits outside the try block, so exceptions from it propagate.
			await rce.WaitLanguageReadyAsync(item);
            
			try
			{
				// AddToRecent is false.
				OpenItem(rce, item, new AddOptions { AddToRecent = false });
			}
			catch (Exception error)
			{
				RhinoCode.Logger.Error($"Error opening template item | {error}");
				rce.NotifyError(Localization.LocalizeString("Error opening template item", 351));
			}
		}
	}

	public override void UpdateState(RCE rce)
	{
		// Base UpdateState is not called here; enablement depends only on whether a template is
		// selected.
		Enabled = rce.Browser.Templates.HasSelectedCode;
	}
}
