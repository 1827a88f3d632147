/*
 * Creates a new script from the template selected in the templates browser. GetCode turns the
 * template into code, and the result is opened only when it is not null. The enablement rests
 * solely on whether the browser has a selected template.
 */
using System.Threading.Tasks;
using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.UI;
using RhinoCodeEditor.Editor.Panels.Browsers;

namespace RhinoCodeEditor.Editor.Commands;

using Attributes;
using Controls;

[CommandId("editor.templatesOpenItem", addToMenu: false)]
internal sealed class TemplatesOpenItemCommand : WithExplorerCommand
{
    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.BrowserSelectionChanged;
    
    public TemplatesOpenItemCommand()
    {
        Title = Localization.LocalizeString("New Script From Template", 112);
        Description = Localization.LocalizeString("Create new script from selected template", 113);
    }

    public override async Task ExecuteWith(RCE rce)
    {
        // Both steps must succeed; with no selection or a null result from GetCode nothing opens.
        if (rce.Browser.Templates.TryGetSelectedCode(out Template? item)
            && await GetCode(rce, item) is { } code)
        {
            OpenCode(rce, code);
        }
    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
        // Assigned with =, so the base enablement is overwritten rather than combined.
        Enabled = rce.Browser.Templates.HasSelectedCode;
    }
}
