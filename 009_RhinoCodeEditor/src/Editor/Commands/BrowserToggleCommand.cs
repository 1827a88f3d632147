/*
 * Command bound to Application+B that flips the layout option for the browser side panel. Its
 * highlighted state mirrors that option, and it is enabled only while an editor state exists.
 */
using RhinoCodeEditor.Attributes;

using static Rhino.UI.Localization;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.toggleBrowser", null, Eto.Forms.Keys.Application | Eto.Forms.Keys.B)]
sealed class BrowserToggleCommand : BaseCommand
{
    /// <inheritdoc/>
    public override OptionsScope OptionsScope { get; protected set; } = OptionsScope.LayoutOptions;

    /// <inheritdoc/>
    public override StateScope StateScope { get; protected set; } = StateScope.AnyEditor;
    
    public BrowserToggleCommand()
    {
        Title = LocalizeString("Toggle Browser", 120);
        Description = LocalizeString("Toggle browser side panel", 121);
    }

    /// <inheritdoc/>
    public override async Task ExecuteWith(RCE rce)
    {
        rce.ActiveOptions.ShowBrowser = !rce.ActiveOptions.ShowBrowser;
    }

    /// <inheritdoc/>
    public override void UpdateOptions(RCE rce)
    {
        Highlighted = rce.ActiveOptions.ShowBrowser;
    }
    
    /// <inheritdoc/>
    public override void UpdateState(RCE rce)
    {
        // The command is disabled while the current editor state equals the default EditorState
        // value, and enabled for any other value.
        if (rce.ActiveState.CurrentState == default(EditorState))
            Enabled = false;
        else Enabled = true;
    }
}
