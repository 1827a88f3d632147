/*
 * Renames the selected example code in the examples library through the inherited RenameItem
 * helper. It is enabled only when the examples library is mutable, not read-only and has code
 * selected, and it acts only when both the selection and the library can be fetched.
 */
using System;
using System.Threading.Tasks;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;
using Rhino.UI;

using RhinoCodeEditor;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Dialogs;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Defines a command that renames an example item.
/// </summary>
[Serializable]
[CommandId("editor.examplesRenameItem")]
sealed class ExamplesRenameItemCommand : WithExplorerCommand
{
    /// <inheritdoc/>
    public override Task ExecuteWith(RCE rce)
    {
        // The selection is checked first, and the && short-circuit means the library is looked up
        // only when code is selected; if either lookup fails nothing is renamed.
        if (rce.Browser.Examples.TryGetSelectedCode(out ICode? code) &&
            rce.Browser.Examples.TryGetLibrary(out IStorageSiteMutableLibrary? storedLib))
        {
            RenameItem(rce, storedLib, code);
        }

        return Task.CompletedTask;
    }

    /// <inheritdoc/>
    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);

        // All three conditions are combined with the base result, so any one of them failing
        // disables the command.
        Enabled = Enabled &&
            rce.Browser.Examples.IsStorageSiteMutableLibrary &&
            !rce.Browser.Examples.IsReadOnly &&
            rce.Browser.Examples.HasSelectedCode;
    }

    /// <inheritdoc/>
    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.BrowserSelectionChanged;
}
