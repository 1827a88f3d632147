/*
 * Shows, hides or switches the editor console, with each instance bound to one ConsoleTray.
 * Executing either makes that tray active and forces the console visible, or flips console
 * visibility when that tray is already active. Optional arguments carry an explicit show value.
 * Execute hands them in through an ArgsProvider held for the base Execute call, and ExecuteWith
 * reads them back from the explicit Arguments property. UpdateState enables the command unless the
 * editor is busy, shows a preview or has no code. It also sets the highlight from the active tray
 * and console visibility.
 */
using System.Threading.Tasks;
using Eto.Forms;

namespace RhinoCodeEditor.Editor.Commands;

using Panels;
using Attributes;
using Controls;
using Rhino.UI;

internal abstract class ConsoleTrayToggleCommand 
    : BaseCommand, ICommandWithArgs<EditorLayoutToggleArgs>
{
    EditorLayoutToggleArgs? ICommandWithArgs<EditorLayoutToggleArgs>.Arguments { get; set; }

    public void Execute(EditorLayoutToggleArgs args)
    {
        using var _ = new ArgsProvider<EditorLayoutToggleArgs>(this, args);
        base.Execute();
    }
    
    public ConsoleTray Tray { get; }
    public override OptionsScope OptionsScope { get; protected set; } = OptionsScope.Any;
    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.ActiveConsoleChanged 
        | StateScope.PreviewChanged;
    
    public ConsoleTrayToggleCommand(ConsoleTray tray) =>
        Tray = tray;

    public override Task ExecuteWith(RCE rce)
    {
        // By default visibility is inverted; a supplied args.Show replaces that, so a caller can
        // force show or hide.
        var toggle = !rce.ActiveOptions.ShowConsole;

        if (((ICommandWithArgs<EditorLayoutToggleArgs>)this).Arguments is { } args) 
        {
            toggle = args.Show;
        }

        // Switching to another tray never hides the console. For example, with the console hidden
        // and tray A active, running tray B's command sets ShowConsole to true and makes B active.
        // The toggle value applies only when this tray is already the active one.
        if (rce.ActiveState.ActiveConsole != Tray) 
        {
            if (!rce.ActiveOptions.ShowConsole) 
            {
                rce.ActiveOptions.ShowConsole = true;
            }
        }
        else 
        {
            rce.ActiveOptions.ShowConsole = toggle;
        }

        // Assigned after the visibility decision, because the comparison above needs the
        // previously active console.
        rce.ActiveState.ActiveConsole = Tray;
        
        return Task.CompletedTask;
    }
    
    public override void UpdateOptions(RCE rce)
    {
        // Lit only while this tray is the console's active tray and the console is shown.
        Highlighted = Tray == rce.Console.ActiveTray && rce.ActiveOptions.ShowConsole;
    }

    public override void UpdateState(RCE rce)
    {
        var state = rce.ActiveState;
        var change = state.CurrentChange;
        
        switch (state.CurrentState)
        {
            // Disabled while code is being created or fetched (the editor is busy).
            case EditorState.Busy:
                Enabled = false;
                break;

            default:
                // A preview or missing code disables the command in every state except Busy, which
                // disables it regardless.
                Enabled = !state.HasPreview && state.HasCode;
                break;
        }

        // During an active-console change the highlight follows the state's ActiveConsole;
        // otherwise it follows the console panel's ActiveTray.
        if (change.ActiveConsoleChanged)
        {
            Highlighted = Tray == state.ActiveConsole && rce.ActiveOptions.ShowConsole;
        }
        else 
        {
            Highlighted = Tray == rce.Console.ActiveTray && rce.ActiveOptions.ShowConsole;
        }
    }
}
