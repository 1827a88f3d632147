/*
 * Hosts the console panel's trays in one tray panel keyed by ConsoleTray, and starts on the
 * terminal. An options call sets how compact the tray bar is from the layout options. A state call
 * switches to the state's active console, and ActiveTray follows only when that switch succeeds.
 */
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Panels.Consoles;

namespace RhinoCodeEditor.Editor.Panels;

/// <summary>
/// The bottom panel: shows the console tray the state names active.
/// </summary>
internal sealed class ConsolePanel : TraysPanel<ConsolePanel.ConsolesTabTray, ConsoleTray>, IOptionsControl, IStatedControl
{
    public sealed class ConsolesTabTray : TabTray
    {
    }

    public TerminalTray Terminal { get; }
    public DiagnosticsTray Diagnostics { get; }
    public VariableWatchTray VariableWatch { get; }
    public CallStackTray CallStack { get; }
    public BreakpointsTray Breakpoints { get; }

    /// <summary>
    /// The tray shown now; the state's active console once the panel has followed it.
    /// </summary>
    public ConsoleTray ActiveTray { get; private set; } = ConsoleTray.Terminal;

    public ConsolePanel(RCE rce)
    {
        Terminal = new TerminalTray(rce);
        Diagnostics = new DiagnosticsTray(rce);
        VariableWatch = new VariableWatchTray(rce.ActiveCommands, rce.LaunchOptions);
        CallStack = new CallStackTray(rce.ActiveCommands, rce.LaunchOptions);
        Breakpoints = new BreakpointsTray(rce.ActiveCommands, rce.LaunchOptions);

        // The keys are the ConsoleTray values that the state's ActiveConsole uses to pick a tray;
        // Watch maps to the variable watch tray.
        SetTrays(new Dictionary<ConsoleTray, Control>
        {
            [ConsoleTray.Terminal] = Terminal,
            [ConsoleTray.Diagnostics] = Diagnostics,
            [ConsoleTray.Watch] = VariableWatch,
            [ConsoleTray.CallStack] = CallStack,
            [ConsoleTray.Breakpoints] = Breakpoints,
        });
        // The terminal shows before any state update has named an active console.
        ShowTray(ActiveTray);
    }

    /// <summary>
    /// Clearing through ClearContents also raises the terminal's ContentChanged.
    /// </summary>
    public void ResetTerminal() => Terminal.ClearContents();

    public OptionsScope OptionsScope => OptionsScope.LayoutOptions;

    public void UpdateOptions(RCE rce)
    {
        TrayBar.Compact = rce.ActiveOptions.CompactConsole;
    }

    public StateScope StateScope => StateScope.ActiveConsoleChanged;

    public void UpdateState(RCE rce)
    {
        // ActiveTray changes only when ShowTray returns true, so a failed switch leaves it naming
        // the tray that was shown before.
        if (ShowTray(rce.ActiveState.ActiveConsole))
            ActiveTray = rce.ActiveState.ActiveConsole;
    }
}
