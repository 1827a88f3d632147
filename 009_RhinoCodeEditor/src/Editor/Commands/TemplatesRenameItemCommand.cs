/*
 * Renames the selected template in the templates library through the shared RenameItem helper. It
 * acts only when both a selected template and a mutable library are present. Otherwise nothing
 * happens.
 */
using System.Threading.Tasks;
using Eto.Forms;

namespace RhinoCodeEditor.Editor.Commands;

using Attributes;
using Controls;

[CommandId("editor.templatesRenameItem", addToMenu: false)]
internal sealed class TemplatesRenameItemCommand : WithExplorerCommand
{
    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.BrowserSelectionChanged;
    
    public TemplatesRenameItemCommand()
    {
        Title = Rhino.UI.Localization.LocalizeString("Rename Selected Template", 118);
        Description = Rhino.UI.Localization.LocalizeString("Rename selected template", 119);
    }

    public override Task ExecuteWith(RCE rce)
    {
        // Short-circuits: the library is looked up only when a template is selected.
        if (rce.Browser.Templates.TryGetSelectedCode(out var item) &&
            rce.Browser.Templates.TryGetLibrary(out Rhino.Runtime.Code.Storage.IStorageSiteMutableLibrary? storedLib))
        {
            RenameItem(rce, storedLib, item);
        }
        
        return Task.CompletedTask;
    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
        // Narrows the base result: a mutable library that is not read-only and a selected template
        // are required.
        Enabled &= rce.Browser.Templates.IsStorageSiteMutableLibrary && !rce.Browser.Templates.IsReadOnly
            && rce.Browser.Templates.HasSelectedCode;
    }
}
