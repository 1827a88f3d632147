/*
 * A base command fixed to one BrowsersTray decides whether the browser panel shows and which tray
 * is active, and five sealed subclasses supply the tray and a localized title. Calling Execute
 * with EditorLayoutToggleArgs holds them through an ArgsProvider for the length of the base
 * Execute call. ExecuteWith then reads them through the explicit interface property. Highlighted
 * reports whether this tray is the one being shown. The enabled state adds the browser's
 * CanActivateTray check on top of the initialization check.
 */
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Panels;

using rl = Rhino.UI.Localization;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Shows or switches to one browser tray, as the console tray toggles do for the console: a
/// different tray always shows the browser, the active tray flips it, and arguments force show or
/// hide.
/// </summary>
internal abstract class BrowserTrayToggleCommand : WithInitCommand, ICommandWithArgs<EditorLayoutToggleArgs>
{
    EditorLayoutToggleArgs? ICommandWithArgs<EditorLayoutToggleArgs>.Arguments { get; set; }

    public void Execute(EditorLayoutToggleArgs args)
    {
        // The provider's using declaration spans only the base Execute call, which is when
        // ExecuteWith reads the arguments.
        using var _ = new ArgsProvider<EditorLayoutToggleArgs>(this, args);
        base.Execute();
    }

    public BrowsersTray Tray { get; }

    public override OptionsScope OptionsScope { get; protected set; } = OptionsScope.LayoutOptions;

    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.ActiveBrowserChanged;

    protected BrowserTrayToggleCommand(BrowsersTray tray) => Tray = tray;

    public override Task ExecuteWith(RCE rce)
    {
        // With no arguments the default flips the current visibility; arguments replace that with
        // their Show value.
        var toggle = !rce.ActiveOptions.ShowBrowser;
        if (((ICommandWithArgs<EditorLayoutToggleArgs>)this).Arguments is { } args)
            toggle = args.Show;

        // Example: browser shown with Explorer active; the Explorer command without arguments gets
        // toggle false and the same tray, so the browser hides. From the same state the Search
        // command finds a different tray, so the browser shows whatever toggle says, even with
        // Show false in its arguments.
        rce.ActiveOptions.ShowBrowser = rce.ActiveState.ActiveBrowser != Tray || toggle;
        // The tray becomes active even when the browser is being hidden, so it is the one selected
        // the next time the browser is shown.
        rce.ActiveState.ActiveBrowser = Tray;
        return Task.CompletedTask;
    }

    public override void UpdateOptions(RCE rce) =>
        Highlighted = Tray == rce.ActiveState.ActiveBrowser && rce.ActiveOptions.ShowBrowser;

    public override void UpdateState(RCE rce)
    {
        // The base check runs first and the &= below can only narrow it, so a tray that cannot be
        // activated stays disabled even after initialization.
        base.UpdateState(rce);
        Enabled &= rce.Browser.CanActivateTray(Tray);
        // Highlighted is refreshed on state changes too, because an active-browser change alters
        // it without any options change.
        UpdateOptions(rce);
    }
}

[CommandId("rhinocode.editor.toggleExplorerTray")]
internal sealed class ToggleExplorerTrayCommand : BrowserTrayToggleCommand
{
    public ToggleExplorerTrayCommand() : base(BrowsersTray.Explorer)
    {
        Title = rl.LocalizeString("Toggle Explorer", 124);
        Description = rl.LocalizeString("Toggle explorer panel", 125);
    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
        // On top of the base checks, the explorer tray is disabled when the editor was launched
        // embedded.
        Enabled &= !rce.LaunchOptions.Embedded;
    }
}

[CommandId("rhinocode.editor.toggleSearchTray")]
internal sealed class ToggleSearchTrayCommand : BrowserTrayToggleCommand
{
    public ToggleSearchTrayCommand() : base(BrowsersTray.Search)
    {
        Title = rl.LocalizeString("Toggle Search", 130);
        Description = rl.LocalizeString("Toggle search panel", 131);
    }
}

[CommandId("rhinocode.editor.toggleTemplatesTray")]
internal sealed class ToggleTemplatesTrayCommand : BrowserTrayToggleCommand
{
    public ToggleTemplatesTrayCommand() : base(BrowsersTray.Templates)
    {
        Title = rl.LocalizeString("Toggle Templates", 132);
        Description = rl.LocalizeString("Toggle templates panel", 133);
    }
}

[CommandId("rhinocode.editor.toggleExamplesTray")]
internal sealed class ToggleExamplesTrayCommand : BrowserTrayToggleCommand
{
    public ToggleExamplesTrayCommand() : base(BrowsersTray.Examples)
    {
        Title = rl.LocalizeString("Toggle Examples", 122);
        Description = rl.LocalizeString("Toggle examples panel", 123);
    }
}

[CommandId("rhinocode.editor.toggleHelpTray")]
internal sealed class ToggleHelpTrayCommand : BrowserTrayToggleCommand
{
    public ToggleHelpTrayCommand() : base(BrowsersTray.Help)
    {
        Title = rl.LocalizeString("Toggle Help", 126);
        Description = rl.LocalizeString("Toggle help panel", 127);
    }
}
