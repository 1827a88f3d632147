using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Registry;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Commands;

namespace RhinoCodeEditor.Editor.Panels
{
    internal sealed partial class StatusPanel
    {
        /// <summary>
        /// Left trays: 0 shows the project and the code's language, 1 the Markdown buttons (2, the
        /// compact tray buttons, is made by the layout options). The idle canvas is the status
        /// board, which lays itself out again as languages and platforms register.
        /// </summary>
        public StatusPanel(RCE rce)
        {
            _embedded = rce.LaunchOptions.Embedded;
            _dismissNotifCommand = rce.ActiveCommands.Find<DismissNotificationCommand>();
            _showMarkdownPreview = rce.ActiveCommands.Find<ShowMarkdownPreviewCommand>();
            _showMarkdownEditor = rce.ActiveCommands.Find<ShowMarkdownEditorCommand>();

            _projectIdLabel = new ControlBoardLabel();
            _scriptIdSeparator = new Separator(true) { Visible = false };
            _scriptIdLabel = new ControlBoardLabel();
            LeftTray.AddToTray(_projectIdLabel);
            LeftTray.AddToTray(_scriptIdSeparator);
            LeftTray.AddToTray(_scriptIdLabel);

            _markdownTray = CreateLeftTray();
            _showMarkdownEditorButton = new CommandTrayButton(_showMarkdownEditor, true);
            _showMarkdownPreviewButton = new CommandTrayButton(_showMarkdownPreview, true);
            _markdownTray.AddToTray(_showMarkdownEditorButton);
            _markdownTray.AddToTray(_showMarkdownPreviewButton);

            var host = rce.LaunchOptions.EditorHost;
            _statusBoard = new StatusBoard(new Host(host.HostName, host.Version), LeftTray, RightTray, () => rce.StoreScreenCaptureAsync());

            RhinoCode.Languages.Registered += new ItemRegisterd<ILanguage>(OnLanguageRegisterd);
            RhinoCode.Platforms.Registered += new ItemRegisterd<IPlatform>(OnPlatformRegistered);

            Height = Themes.Theme.TrayHeight;
            TopBorderThickness = 1;
            Clear();
        }

        /// <summary>
        /// A reporter of a long task (a package restore) on this status bar. The editor offers no
        /// way to cancel one, so a cancelable reporter is the same as any other.
        /// </summary>
        public StatusPanelProgressReporter CreateProgressReporter(bool cancelable) => new StatusPanelProgressReporter(this);
    }
}
