/*
 * Builds the project tray. Every project command is looked up once from the editor's active
 * commands and kept in a field. The header gets a hidden modified dot on the left and edit, save
 * and remove buttons on the right. The tree gets one stretching, read-only column and handlers for
 * double-click, press, release and move.
 */
using Rhino.UI;
using RhinoCodeEditor.Editor.Commands;

namespace RhinoCodeEditor.Editor.Panels.Browsers
{
    internal sealed partial class ProjectTray
    {
        public ProjectTray(RCE rce) : base(Localization.LocalizeString("Project", 386))
        {
            _rce = rce;

            var cmds = rce.ActiveCommands;
            // Each command is found once here, so the header buttons and the tree's handlers work
            // with the same instances.
            _saveCmd = cmds.Find<ProjectSaveCommand>();
            _openItemCmd = cmds.Find<ProjectOpenItemCommand>();
            _addItemCmd = cmds.Find<ProjectAddItemCommand>();
            _editItemCmd = cmds.Find<ProjectEditItemCommand>();
            _removeItemCmd = cmds.Find<ProjectRemoveItemCommand>();
            _addLibCmd = cmds.Find<ProjectAddLibraryCommand>();
            _addResCmd = cmds.Find<ProjectAddResourceCommand>();
            _runItemCmd = cmds.Find<ProjectRunItemCommand>();

            // The header shows the project's name with a dot while it has changes not saved, and
            // the edit, save and remove buttons.
            _modifiedDot = new ModifiedDot { Visible = false };
            m_header.LeftTray.AddToTray(_modifiedDot);
            m_header.RightTray.AddToTray(_editItemCmd.CreateButton(true));
            m_header.RightTray.AddToTray(_saveCmd.CreateButton(true));
            m_header.RightTray.AddToTray(_removeItemCmd.CreateButton(true));

            _dataCell = new ItemCell();
            m_treeControl.Columns.Add(new GridColumn
            {
                DataCell = _dataCell,
                AutoSize = true,
                Resizable = false,
                Editable = false,
                Expand = true,
            });

            m_treeControl.MouseDoubleClick += OnTreeDoubleClick;
            m_treeControl.MouseDown += OnMouseDownOnTree;
            m_treeControl.MouseUp += OnMouseUpOnTree;
            m_treeControl.MouseMove += OnMouseMoveOnTree;

            // Disabled until a project is opened.
            Enabled = false;
            // Runs after the dot and buttons are in place, so the header update works on them as
            // they start.
            UpdateHeader();
        }
    }
}
