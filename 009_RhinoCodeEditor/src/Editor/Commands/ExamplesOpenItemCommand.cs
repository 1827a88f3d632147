/*
 * Opens the template selected in the examples browser as editable code. It can be run plainly or
 * with drop arguments, which only decide where the new editor is placed relative to the active
 * one.
 */
using System;
using System.Threading.Tasks;

using Rhino.Runtime.Code;
using RhinoCodeEditor;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Panels;
using Rhino.UI;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Defines a command that opens selected example code for edit.
/// </summary>
[Serializable]
[CommandId("editor.examplesOpenItem")]
sealed class ExamplesOpenItemCommand : WithExplorerCommand, ICommandWithArgs<CodeOpenDroppedArgs>
{
    /// <inheritdoc/>
    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.BrowserSelectionChanged;

    public ExamplesOpenItemCommand()
    {
        Title = Localization.LocalizeString("Open Selected Example", 64);
        Description = Localization.LocalizeString("Open selected example", 65);
    }

    #region ICommandWithArgs

    /// <summary>
    /// Read by ExecuteWith through an interface cast; null means no drop arguments, and the default
    /// placement applies.
    /// </summary>
    CodeOpenDroppedArgs? ICommandWithArgs<CodeOpenDroppedArgs>.Arguments { get; set; }

    /// <summary>
    /// Executes this command with the given arguments.
    /// </summary>
    public void Execute(CodeOpenDroppedArgs args)
    {
        // Execute runs inside the provider's using block, and the provider is disposed as soon as
        // Execute returns.
        using (new ArgsProvider<CodeOpenDroppedArgs>(this, args))
        {
            Execute();
        }
    }

    #endregion

    /// <inheritdoc/>
    public override async Task ExecuteWith(RCE rce)
    {
        // Drop arguments supply AddAfterActive, otherwise AddOptions.Default does; AddToRecent is
        // false on every path through this method.
        var opts = new AddOptions { AddAfterActive = ((ICommandWithArgs<CodeOpenDroppedArgs>)this).Arguments?.AddAfterActive ?? AddOptions.Default.AddAfterActive, AddToRecent = false };
        // Opening needs both a selected Template and a Code result from GetCode; if either is
        // missing the command does nothing.
        if (rce.Browser.Examples.TryGetSelectedCode<Template>(out var item) && await GetCode(rce, item) is Code code)
            OpenCode(rce, code, opts);
    }

    /// <inheritdoc/>
    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
 
        // Enabled follows only whether example code is selected.
        Enabled = rce.Browser.Examples.HasSelectedCode;
    }
}
