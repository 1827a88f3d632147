/*
 * Commands that each switch the editor's browser pane to one tray and make sure the pane is
 * visible. The abstract base stores the target tray and sets it as the active browser. Its
 * enabling rule keeps the inherited state and also requires that the browser can activate that
 * tray. Subclasses supply the tray plus a localized title and description, and some narrow or
 * replace that rule. Help and Search also move keyboard focus into their search box once the tray
 * is shown.
 */
using Eto.Forms;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Panels;
using RhinoCodeEditor.Interface;
using rl = Rhino.UI.Localization;

namespace RhinoCodeEditor.Editor.Commands;

internal abstract class BrowserTrayShowCommand : WithInitCommand
{
    /// <summary>
    /// Fixed at construction and used both to activate the tray and to ask the browser whether it
    /// may be activated.
    /// </summary>
    public BrowsersTray Tray { get; }

    public BrowserTrayShowCommand(BrowsersTray tray)
    {
        Tray = tray;
    }

    public override async Task ExecuteWith(RCE rce)
    {
        // The active tray is set before the pane is opened, so the pane appears already showing
        // this tray.
        rce.ActiveState.ActiveBrowser = Tray;

        // Always open tray
        if (!rce.ActiveOptions.ShowBrowser)
        {
            rce.ActiveOptions.ShowBrowser = true;
        }
    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
        // The "&=" means both checks must pass, and a disable from the base check is never undone
        // here.
        Enabled &= rce.Browser.CanActivateTray(Tray);
    }
}

[CommandId("rhinocode.editor.showExamplesTray")]
internal class ShowExamplesTrayCommand : BrowserTrayShowCommand
{
    public ShowExamplesTrayCommand() : base(BrowsersTray.Examples)
    {
        Title = rl.LocalizeString("Show Examples", 122);
        Description = rl.LocalizeString("Show examples panel", 123);
    }
}

[CommandId("rhinocode.editor.showExplorerTray")]
internal class ShowExplorerTrayCommand : BrowserTrayShowCommand
{
    public ShowExplorerTrayCommand() : base(BrowsersTray.Explorer)
    {
        Title = rl.LocalizeString("Show Explorer", 124);
        Description = rl.LocalizeString("Show explorer panel", 125);
    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
        // Explorer stays unavailable when the editor was launched embedded, on top of the base
        // checks.
        Enabled &= !rce.LaunchOptions.Embedded;
    }
}

[CommandId("rhinocode.editor.showHelpTray", " Panel")]
internal class ShowHelpTrayCommand : BrowserTrayShowCommand
{
    public ShowHelpTrayCommand() : base(BrowsersTray.Help)
    {
        Title = rl.LocalizeString("Show Help", 126);
        Description = rl.LocalizeString("Show help panel", 127);
    }

    /// <summary>
    /// The base sets the tray and opens the pane, and then the help search box takes focus.
    /// </summary>
    public override async Task ExecuteWith(RCE rce)
    {
        // Set base
        base.ExecuteWith(rce);
        rce.Browser.Help.SearchBox.Focus();
    }

    public override void UpdateState(RCE rce)
    {
        // Enabling here depends on editor state alone, so the tray-activation check is not
        // applied. A state not listed leaves Enabled as it was.
        switch (rce.ActiveState.CurrentState)
        {
            case EditorState.Initializing:
            {
                Enabled = false;
                break;
            }
            case EditorState.Idling:
            {
                Enabled = false;
                break;
            }
            case EditorState.EditingCode:
            {
                Enabled = rce.ActiveState.ActiveCode != null;
                break;
            }
            case EditorState.RestoringCode:
            case EditorState.PlayingCode:
            case EditorState.PlayingForeverCode:
            case EditorState.DebuggingCode:
            case EditorState.ProfilingCode:
            {
                Enabled = false;
                break;
            }
        }
    }
}

[CommandId("rhinocode.editor.showProjectTray")]
internal class ShowProjectTrayCommand : BrowserTrayShowCommand
{
    public ShowProjectTrayCommand() : base(BrowsersTray.Project)
    {
        Title = rl.LocalizeString("Show Project", 128);
        Description = rl.LocalizeString("Show project panel", 129);
    }

    public override void UpdateState(RCE rce)
    {
        // Assigned directly, so only the presence of a project decides, with no base checks.
        Enabled = rce.ActiveState.HasProject;
    }
}

[CommandId("rhinocode.editor.showSearchTray")]
internal class ShowSearchTrayCommand : BrowserTrayShowCommand
{
    public ShowSearchTrayCommand() : base(BrowsersTray.Search)
    {
        Title = rl.LocalizeString("Show Search", 130);
        Description = rl.LocalizeString("Show search panel", 131);
    }

    public override async Task ExecuteWith(RCE rce)
    {
        // Set base
        base.ExecuteWith(rce);
        // Focus goes to the search box once the base has shown the Search tray.
        rce.Browser.Search.FocusSearchBox();
    }

    public override void UpdateState(RCE rce)
    {
        // Same rule as Help: enabled only while editing code and only when a code is active.
        switch (rce.ActiveState.CurrentState)
        {
            case EditorState.Initializing:
            {
                Enabled = false;
                break;
            }
            case EditorState.Idling:
            {
                Enabled = false;
                break;
            }
            case EditorState.EditingCode:
            {
                Enabled = rce.ActiveState.ActiveCode != null;
                break;
            }
            case EditorState.RestoringCode:
            case EditorState.PlayingCode:
            case EditorState.PlayingForeverCode:
            case EditorState.DebuggingCode:
            case EditorState.ProfilingCode:
            {
                Enabled = false;
                break;
            }
        }
    }
}

[CommandId("rhinocode.editor.showTemplatesTray")]
internal class ShowTemplatesTrayCommand : BrowserTrayShowCommand
{
    public ShowTemplatesTrayCommand() : base(BrowsersTray.Templates)
    {
        Title = rl.LocalizeString("Show Templates", 132);
        Description = rl.LocalizeString("Show templates panel", 133);
    }
}
