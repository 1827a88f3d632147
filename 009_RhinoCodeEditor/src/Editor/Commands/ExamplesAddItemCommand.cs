/*
 * Adds a new item to the examples library when that library is a mutable storage site library. It
 * shows an add menu at the selected library path, or at the library's first path when nothing is
 * selected. The menu's callback waits for the chosen language, wraps the script data in a stored
 * template tied to the library base and opens it in the editor.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;
using Rhino.UI;

using RhinoCodeEditor;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Panels.Browsers;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Defines a command that adds a new example code.
/// </summary>
[Serializable]
[CommandId("editor.examplesAddItem")]
sealed class ExamplesAddItemCommand : WithExplorerCommand
{
    /// <inheritdoc/>
    public override Task ExecuteWith(RCE rce)
    {
        // Without a mutable examples library nothing is shown, and the returned task still
        // completes.
        if (rce.Browser.Examples.TryGetLibrary(out IStorageSiteMutableLibrary? storedLib))
        {
            // A selected path wins; with no selection the first path the library reports is used,
            // and First throws if it reports none.
            ILibraryPath current;
            if (rce.Browser.Examples.TryGetSelectedPath(out ILibraryPath path))
                current = path;
            else
                current = storedLib.GetPaths().First();

            new ExplorerAddMenu(rce, storedLib, current, async (scriptData) =>
            {
                // The language must be ready before the template is opened; any failure while
                // opening is logged and shown to the user rather than escaping the async callback.
                await rce.WaitLanguageReadyAsync(scriptData.LanguageSpec);
                try
                {
                    BaseCommand.OpenItem(rce, new StoredTemplate(scriptData, storedLib.Base), new() { AddAfterActive = false });
                }
                catch (Exception ex)
                {
                    RhinoCode.Logger.Error($"Error opening new example item | {ex}");
                    rce.NotifyError(Localization.LocalizeString("Error opening new example item", 346));
                }
            }).Show();
        }

        return Task.CompletedTask;
    }

    /// <inheritdoc/>
    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);

        // Folds in the base result, so the command is enabled only if the base allows it and the
        // examples library is both mutable and not read-only.
        Enabled = Enabled &&
            rce.Browser.Examples.IsStorageSiteMutableLibrary &&
            !rce.Browser.Examples.IsReadOnly;
    }

    /// <inheritdoc/>
    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.BrowserSelectionChanged;
}
