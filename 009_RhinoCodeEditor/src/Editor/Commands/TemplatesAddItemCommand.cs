/*
 * Adds a new template script to the mutable templates library by showing an add menu anchored at a
 * library path. When the menu produces script data, the callback waits for its language and opens
 * it as a StoredTemplate. Opening failures are logged and reported instead of propagating. The
 * command is enabled only for a mutable, writable templates library.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;
using Rhino.UI;
using RhinoCodeEditor.Editor.Panels.Browsers;

namespace RhinoCodeEditor.Editor.Commands;

using Attributes;
using Controls;
using Dialogs;

[CommandId("editor.templatesAddItem", addToMenu: false)]
internal sealed class TemplatesAddItemCommand : WithExplorerCommand
{
    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.BrowserSelectionChanged;
    
    public TemplatesAddItemCommand()
    {
        Title = Localization.LocalizeString("Add New Template", 108);
        Description = Localization.LocalizeString("Add new template script", 109);
    }

    public override Task ExecuteWith(RCE rce)
    {
        if (rce.Browser.Templates.TryGetLibrary(out IStorageSiteMutableLibrary? storedLib))
        {
            // Uses the selected library path, or the library's first path when nothing is
            // selected; First() throws if the library has no paths.
            ILibraryPath libPath = rce.Browser.Templates.TryGetSelectedPath(out var selected) ? selected : storedLib.GetPaths().First();
            // ExecuteWith returns right after the menu is shown; the callback runs later, once a
            // script has been created.
            new ExplorerAddMenu(rce, storedLib, libPath, async scriptData =>
            {
                await rce.WaitLanguageReadyAsync(scriptData);
                
                try
                {
                    // Opened with AddAfterActive set to false.
                    OpenItem(rce, new StoredTemplate(scriptData, storedLib.Base), new AddOptions { AddAfterActive = false });
                }
                catch (Exception error)
                {
                    RhinoCode.Logger.Error($"Error opening new template item | {error}");
                    rce.NotifyError(Localization.LocalizeString("Error opening new template item", 350));
                }
            }, null).Show();
        }

        return Task.CompletedTask;
    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
        // Narrows the base result: the library must be a mutable storage library that is not
        // read-only.
        Enabled &= rce.Browser.Templates.IsStorageSiteMutableLibrary && !rce.Browser.Templates.IsReadOnly;
    }
}
