/*
 * Lays out the help tray: a search box in a strip with only a bottom border, placed above a
 * one-column tree, and a root row that starts empty. The tree's single cell is built with the
 * tray's filter toggle handler. The search box's immediate and delayed text changes go to separate
 * handlers, and platform registrations are watched too.
 */
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Controls;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Panels.Browsers
{
  internal sealed partial class HelpTray
  {
    public HelpTray(RCE rce) : base(Rhino.UI.Localization.LocalizeString("Help", 759))
    {
      _root = new BrowserTreeItem();

      _searchBox = new SearchBox(500)
      {
        Padding = new Padding(4, 8, 4, 0),
      };

      _searchTextTray = new ControlBoard
      {
        TopBorderThickness = 0,
        BottomBorderThickness = 1,
        DisplayPointerCursor = false,
        Height = Theme.HeaderHeight,
        LeftTrayFit = true,
      };
      _searchTextTray.LeftTray.AddToTray(_searchBox, true);

      _dataCell = new ItemCell(FilterToggled);
      m_treeControl.Columns.Add(new GridColumn
      {
        DataCell = _dataCell,
        AutoSize = true,
        Resizable = false,
        Editable = false,
        Expand = true,
      });

      m_container.Content = new TableLayout
      {
        Rows =
        {
          _searchTextTray,
          new TableRow(m_treeControl) { ScaleHeight = true },
        },
      };

      ShowExpanded = false;

      _searchBox.TextChangedNoDelay += OnSearchTermChangedVerify;
      _searchBox.TextChanged += OnSearchTermChanged;
      // Subscribing to this static event gives RhinoCode.Platforms a reference to the tray for as
      // long as the handler stays attached.
      RhinoCode.Platforms.Registered += OnPlatformRegistered;
    }

    /// <summary>
    /// The box the help search is typed in.
    /// </summary>
    public SearchBox SearchBox => _searchBox;
  }
}
