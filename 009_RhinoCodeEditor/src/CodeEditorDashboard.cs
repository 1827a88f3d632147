using RhinoCodeEditor.Editor;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor
{
    /// <summary>
    /// What a host adds to the editor window: a menu in the menu bar and controls in the dashboard
    /// above the codes. The editor shows the controllers of the dashboard set on
    /// <see cref="CodeEditor.Dashboard"/> and refreshes them when the theme or layout changes.
    /// </summary>
    public class CodeEditorDashboard : IControlBoard
    {
        protected virtual Menu MenuController { get; }

        protected virtual Dashboard DashboardController { get; }

        IControlMenu IControlBoard.MenuController => MenuController;

        IControlDashboard IControlBoard.DashboardController => DashboardController;

        /// <summary>
        /// A top-level menu item of the editor's menu bar.
        /// </summary>
        public abstract class Menu : IControlMenu
        {
            public ButtonMenuItem MenuItem { get; } = new ButtonMenuItem();

            public abstract void Refresh(Theme theme);
        }

        /// <summary>
        /// The panel shown in the editor's dashboard.
        /// </summary>
        public abstract class Dashboard : IControlDashboard
        {
            public Panel Panel { get; } = new Panel();

            public abstract void Refresh(Theme theme, bool compact);
        }
    }
}
