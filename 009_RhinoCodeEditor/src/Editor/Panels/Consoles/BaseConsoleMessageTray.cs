/*
 * Base console tray that lists diagnostics as rows under a single root item, each row showing the
 * tray's themed icon and the message text. Adding or clearing messages reloads the tree and
 * reports the content change. Selecting a row raises SelectionChanged with the tray type and the
 * diagnostic item.
 */
using Rhino.Runtime.Code.Diagnostics;
using RhinoCodeEditor.Controls;

namespace RhinoCodeEditor.Editor.Panels.Consoles;

internal abstract class BaseConsoleMessageTray : BaseConsoleTray
{
  public abstract string TrayItemIconId { get; }

  public override bool HasContent => m_root.Children.Any();

  protected readonly TreeGridItem m_root = new();
  protected readonly ControlTree m_treeControl = new() {
    RowHeight = RCEStyle.MinItemHeight
  };

  protected readonly GridColumn m_itemsColumn = new() {
    DataCell = new ImageTextCell(0, 1),
    AutoSize = true,
    Resizable = false,
    Editable = false
  };

  Eto.Drawing.Icon _itemIcon;

  public event EventHandler<MessageTraySelectionChangedArgs> SelectionChanged;

  public BaseConsoleMessageTray(RCECommands cmds, string header) : base(header)
  {
    m_treeControl.Columns.Add(m_itemsColumn);
    m_treeControl.DataStore = m_root;
    m_treeControl.ReloadData();
    m_treeControl.SelectionChanged += OnTreeSelectionChanged;

    m_container.Content = m_treeControl;
  }

  public void AddMessage(Diagnostic diag)
  {
    m_root.Children.Add(new MessageTrayItem(diag) { Image = _itemIcon });
    m_treeControl.ReloadData();
    ContentUpdated();
  }

  public override void UpdateStyle(RCE rce)
  {
    base.UpdateStyle(rce);
    // If the theme has no such icon, the previous one is kept; rows added before the first style
    // update have no image until this runs.
    if (RhinoCodeEditor.Themes.ThemeRegistry.ActiveTheme.TryGetIcon(
      TrayItemIconId,
      out var icon,
      style: Themes.IconStyle.Highlighted,
      size: Themes.IconSize.Compact))
    {
      _itemIcon = icon;
    }

    // Every child of the root is cast to MessageTrayItem, because AddMessage is the only place in
    // this class that adds rows.
    foreach (var item in m_root.Children)
      ((MessageTrayItem)item).Image = _itemIcon;
    m_treeControl.UpdateTheme();
  }

  public override void ClearContents()
  {
    m_root.Children.Clear();
    m_treeControl.ReloadData();
    ContentUpdated();
  }
  protected override void OnSizeChanged(EventArgs e)
  {
    base.OnSizeChanged(e);
    // The single column is kept as wide as the tray.
    m_itemsColumn.Width = Size.Width;
  }

  protected virtual void OnTreeSelectionChanged(object sender, EventArgs e)
  {
    if (m_treeControl.SelectedItem is MessageTrayItem item)
      SelectionChanged?.Invoke(this, new(TrayType, item));
  }
}
