/*
 * Keeps the editor status tray in step with editor state, options and theme. On each state change
 * it refreshes the project and script labels, selects which left tray is shown, and then shows a
 * notification, a run/debug/profile progress display, or clears back to the StatusBoard canvas.
 * Option changes rebuild the compact left tray of toggle buttons, and theme changes restyle both
 * the panel and the board. Label changes alter the tray widths that the board measures its open
 * space against, so each one calls ResetLayout on the board.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Languages.Syntax;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Registry;
using Eto.Forms;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Commands;
using RhinoCodeEditor.Editor.Controls;
using RhinoCodeEditor.Extensions;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Panels
{
    internal sealed partial class StatusPanel : StatusTray, IOptionsControl, IStatedControl, IStyledControl
    {
        private readonly ControlBoardLabel _projectIdLabel;
        private readonly ControlBoardLabel _scriptIdLabel;
        private readonly ControlBoardTray _markdownTray;
        private readonly DismissNotificationCommand _dismissNotifCommand;
        private readonly ShowMarkdownPreviewCommand _showMarkdownPreview;
        private readonly ShowMarkdownEditorCommand _showMarkdownEditor;
        private readonly CommandTrayButton _showMarkdownPreviewButton;
        private readonly CommandTrayButton _showMarkdownEditorButton;
        private readonly Separator _scriptIdSeparator;
        private readonly bool _embedded;
        private StatusBoard _statusBoard;

        public void ToggleTrays(bool state)
        {
            this.LeftTray.Visible = state;
            this.RightTray.Visible = state;
        }

        /// <summary>
        /// When embedded, the base clear is used; otherwise the StatusBoard is restored as the
        /// canvas.
        /// </summary>
        public override void Clear()
        {
            if (this._embedded)
                base.Clear();
            else
                this.SetCanvas(this._statusBoard);
        }

        OptionsScope IOptionsControl.OptionsScope { get; } = OptionsScope.LayoutOptions;

        void IOptionsControl.UpdateOptions(RCE rce)
        {
            bool compactBrowser = rce.ActiveOptions.CompactBrowser;
            bool compactConsole = rce.ActiveOptions.CompactConsole;
            this.CreateCompactTray(rce, compactBrowser, compactConsole);
            // Left tray 2 is the compact tray built just above; tray 0 is shown when neither
            // compact option is on.
            this.SetLeftTray(compactBrowser || compactConsole ? (ushort)2 : (ushort)0);
        }

        StateScope IStatedControl.StateScope { get; } = StateScope.CurrentStateChange | StateScope.ActiveNotificationChange | StateScope.ActiveCodeChange | StateScope.ActiveProjectChange | StateScope.ActiveExecFrameChanged;

        void IStatedControl.UpdateState(RCE rce)
        {
            IState state = rce.ActiveState;
            Code code = state.ActiveCode?.Code;
            IProject project = state.ActiveProject?.Project;
            IStateChange currentChange = state.CurrentChange;
            // Error notifications that carry an exception are reduced to Notification.Empty, so
            // they are not shown here.
            Notification notification = StatusPanel.ParseNotification(state.ActiveNotification);
            bool hasNotification = notification != Notification.Empty;
            ushort leftTray = rce.ActiveOptions.CompactBrowser || rce.ActiveOptions.CompactConsole ? (ushort)2 : (ushort)0;
            this.UpdateProjectId(project);
            // In states not listed here, only the project label is refreshed.
            switch (state.CurrentState)
            {
                case EditorState.Initializing:
                case EditorState.Idling:
                    this.UpdateScriptId();
                    this.SetLeftTray(leftTray);
                    if (hasNotification)
                    {
                        this.ShowProgress(new StatusPanelNotification(notification, this._dismissNotifCommand));
                        break;
                    }
                    this.Clear();
                    break;
                case EditorState.EditingCode:
                    this.UpdateScriptId(code);
                    // Markdown code switches to left tray 1; any other language uses the
                    // compact-or-default tray choice.
                    this.SetLeftTray(LanguageSpec.Markdown.Matches(code.Language.Id) ? (ushort)1 : leftTray);
                    if (hasNotification)
                    {
                        this.ShowProgress(new StatusPanelNotification(notification, this._dismissNotifCommand));
                        break;
                    }
                    this.Clear();
                    break;
                case EditorState.PlayingCode:
                case EditorState.PlayingForeverCode:
                    if (hasNotification)
                        this.ShowProgress(new StatusPanelNotification(notification, this._dismissNotifCommand));
                    else
                        this.ShowProgress(new StatusPanelProgress(BuildKind.Play));
                    break;
                case EditorState.DebuggingCode:
                    if (hasNotification)
                    {
                        this.ShowProgress(new StatusPanelNotification(notification, this._dismissNotifCommand));
                    }
                    else
                    {
                        this.ShowProgress(new StatusPanelProgress(BuildKind.Debug));
                    }
                    // While paused in a non-empty debugger frame with the console hidden, the
                    // label shows the frame's context name instead of the language title.
                    if (currentChange.Code.DebuggerFrame != ExecFrame.Empty && !rce.ActiveOptions.ShowConsole)
                    {
                        this.UpdateScriptId(currentChange.Code.DebuggerFrame);
                        break;
                    }
                    this.UpdateScriptId(code);
                    break;
                case EditorState.ProfilingCode:
                    if (hasNotification)
                        this.ShowProgress(state.ActiveNotification.NotificationKind, state.ActiveNotification.Message);
                    else
                        this.ShowProgress(new StatusPanelProgress(BuildKind.Profile));
                    break;
            }
        }

        StyleScope IStyledControl.StyleScope { get; } = StyleScope.Theme;

        void IStyledControl.UpdateStyle(RCE rce)
        {
            this.UpdateTheme();
            this._statusBoard.UpdateTheme();
        }

        private void CreateCompactTray(RCE rce, bool compactBrowser, bool compactConsole)
        {
            // Removes the previous compact tray first, so each options update replaces its buttons
            // instead of adding to them.
            this.RemoveLeftTray((ushort)2);
            ControlBoardTray compactTray = this.CreateLeftTray();
            if (compactBrowser)
            {
                // The explorer toggle is omitted when embedded, and it uses the command's own
                // button instead of a StatusButton.
                if (!rce.LaunchOptions.Embedded)
                    compactTray.AddToTray(rce.ActiveCommands.Find<ToggleExplorerTrayCommand>().CreateButton(true));
                StatusPanel.AddTrayButton<ToggleSearchTrayCommand>(compactTray, rce);
                StatusPanel.AddTrayButton<ToggleTemplatesTrayCommand>(compactTray, rce);
                StatusPanel.AddTrayButton<ToggleExamplesTrayCommand>(compactTray, rce);
                StatusPanel.AddTrayButton<ToggleHelpTrayCommand>(compactTray, rce);
            }
            if (compactConsole)
            {
                // A separator is added only when both button groups are present.
                if (compactBrowser)
                    compactTray.AddSeparatorToTray(true);
                StatusPanel.AddTrayButton<ToggleTerminalTrayCommand>(compactTray, rce);
                StatusPanel.AddTrayButton<ToggleDiagnosticsTrayCommand>(compactTray, rce);
                StatusPanel.AddTrayButton<ToggleDebuggerBreakpointsTrayCommand>(compactTray, rce);
                StatusPanel.AddTrayButton<ToggleDebuggerVariablesTrayCommand>(compactTray, rce);
                StatusPanel.AddTrayButton<ToggleDebuggerVariableWatchTrayCommand>(compactTray, rce);
                StatusPanel.AddTrayButton<ToggleDebuggerCallStackTrayCommand>(compactTray, rce);
            }
            // Styles the newly created buttons, which sets their size from the active theme.
            compactTray.UpdateTheme();
        }

        private static Notification ParseNotification(
          Notification notification)
        {
            return notification is ErrorNotification errorNotification && errorNotification.Exception != null ? Notification.Empty : notification;
        }

        /// <summary>
        /// Clears the script label and hides its separator, for states with no active code.
        /// </summary>
        private void UpdateScriptId()
        {
            this._scriptIdLabel.Text = string.Empty;
            this._scriptIdSeparator.Visible = false;
            this._scriptIdLabel.UpdateTheme();
            this._scriptIdSeparator.UpdateTheme();
            this._statusBoard.ResetLayout();
        }

        private void UpdateScriptId(Code code)
        {
            this._scriptIdLabel.Text = code.Language.GetDetailedTitle();
            this._scriptIdSeparator.Visible = true;
            this._scriptIdLabel.UpdateTheme();
            this._scriptIdSeparator.UpdateTheme();
            this._statusBoard.ResetLayout();
        }

        private void UpdateScriptId(ExecFrame execFrame)
        {
            this._scriptIdLabel.Text = execFrame.ContextId.Name;
            this._scriptIdSeparator.Visible = true;
            this._scriptIdLabel.UpdateTheme();
            this._scriptIdSeparator.UpdateTheme();
            this._statusBoard.ResetLayout();
        }

        private void UpdateProjectId(IProject project)
        {
            if (project == null)
            {
                this._projectIdLabel.Text = string.Empty;
            }
            else
            {
                this._projectIdLabel.Text = project.Server.Id.Name;
                this._projectIdLabel.UpdateTheme();
                this._statusBoard.ResetLayout();
            }
        }

        /// <summary>
        /// A change in the number of platforms or languages changes the slot counts in the board
        /// layout.
        /// </summary>
        private void OnPlatformRegistered(IPlatform item) => this._statusBoard.ResetLayout();

        private void OnLanguageRegisterd(ILanguage item) => this._statusBoard.ResetLayout();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches from the language and platform registries so their events no longer
                // reach this panel.
                RhinoCode.Languages.Registered -= new ItemRegisterd<ILanguage>(this.OnLanguageRegisterd);
                RhinoCode.Platforms.Registered -= new ItemRegisterd<IPlatform>(this.OnPlatformRegistered);
                this._statusBoard = null;
            }
            base.Dispose(disposing);
        }

        private static void AddTrayButton<TCommand>(ControlBoardTray compactTray, RCE rce) where TCommand : BaseCommand => compactTray.AddToTray(new StatusPanel.StatusButton(rce.ActiveCommands.Find<TCommand>()));

        /// <summary>
        /// A tray button with a full-height, 1-pixel marker. Each theme update sizes it to the
        /// compact icon width and the tray height.
        /// </summary>
        private class StatusButton : CommandTrayButton
        {
            public StatusButton(BaseCommand cmd)
              : base(cmd, true)
            {
                this.MarkerAlignment = VerticalAlignment.Stretch;
                this.MarkerThickness = 1;
            }

            public override void UpdateTheme()
            {
                base.UpdateTheme();
                Theme activeTheme = ThemeRegistry.ActiveTheme;
                this.Width = activeTheme.GetIconSize(IconSize.Compact).Width;
                this.Height = Theme.TrayHeight;
            }
        }
    }
}
