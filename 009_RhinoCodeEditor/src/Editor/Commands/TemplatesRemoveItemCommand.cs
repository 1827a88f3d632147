/*
 * Removes the selected template from the templates library through the shared RemoveItem helper.
 * It acts only when both a selection and a mutable library are available. Otherwise nothing
 * happens.
 */
using System.Threading.Tasks;
using Eto.Forms;

namespace RhinoCodeEditor.Editor.Commands;

using Attributes;
using Controls;

[CommandId("editor.templatesRemoveItem", addToMenu: false)]
internal sealed class TemplatesRemoveItemCommand : WithExplorerCommand
{
    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.BrowserSelectionChanged;
    
    public TemplatesRemoveItemCommand()
    {
        Title = Rhino.UI.Localization.LocalizeString("Remove Selected Template", 116);
        Description = Rhino.UI.Localization.LocalizeString("Remove selected template", 117);
    }

    public override Task ExecuteWith(RCE rce)
    {
        // Short-circuits: the library is looked up only after a template is found selected.
        if (rce.Browser.Templates.TryGetSelectedCode(out var item) &&
            rce.Browser.Templates.TryGetLibrary(out Rhino.Runtime.Code.Storage.IStorageSiteMutableLibrary? storedLib))
        {
            RemoveItem(rce, storedLib, item);
        }
        
        return Task.CompletedTask;
    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
        // Narrows the base result: needs a mutable library that is not read-only, plus a selected
        // template.
        Enabled &= rce.Browser.Templates.IsStorageSiteMutableLibrary && !rce.Browser.Templates.IsReadOnly
            && rce.Browser.Templates.HasSelectedCode;
    }
}
