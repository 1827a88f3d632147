/*
 * Keeps the diagnostics as children of _root, which is the tree's data store. Show clears and
 * refills those children, reloads the tree and retitles the header, so each state update or clear
 * rebuilds the whole list. BeginDiagnoseProgress appends a note to the title, and it lasts until
 * the next rebuild. A theme change fetches new icons for the existing rows in place instead of
 * rebuilding them.
 */
using Rhino.Runtime.Code.Diagnostics;
using Rhino.UI;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Panels.Consoles;

/// <summary>
/// The diagnostics of the active code, errors first, each with its severity icon. Selecting one
/// raises <see cref="SelectionChanged" /> so the editor can go to its place. While a diagnosis is
/// under way the title says so, until the code's diagnostics change.
/// </summary>
internal sealed class DiagnosticsTray : BaseConsoleTray, IStatedControl
{
  private readonly TreeGridItem _root = new TreeGridItem();
  private readonly ControlTree _tree = new ControlTree { RowHeight = RCEStyle.MinItemHeight };
  /// <summary>
  /// ImageTextCell(0, 1) reads each row's image from item value 0 and its text from value 1.
  /// </summary>
  private readonly GridColumn _column = new GridColumn { DataCell = new ImageTextCell(0, 1), AutoSize = true, Editable = false };
  /// <summary>
  /// The plain title is kept so that Show and BeginDiagnoseProgress append a count or a note to it
  /// without stacking suffixes.
  /// </summary>
  private readonly string _title = Localization.LocalizeString("Diagnostics", 393);

  public event EventHandler<DiagnosticsTraySelectionChangedArgs> SelectionChanged;

  public DiagnosticsTray(RCE rce) : base(Localization.LocalizeString("Diagnostics", 393))
  {
    _tree.Columns.Add(_column);
    _tree.DataStore = _root;
    _tree.SelectionChanged += (s, e) =>
    {
      // Only diagnostic rows raise the event; a cleared selection does not.
      if (_tree.SelectedItem is MessageTrayItem item)
        SelectionChanged?.Invoke(this, new DiagnosticsTraySelectionChangedArgs(item.Diagnostic));
    };
    m_container.Content = _tree;
  }

  public override ConsoleTray TrayType => ConsoleTray.Diagnostics;

  public override bool HasContent => _root.Children.Count > 0;

  public StateScope StateScope => StateScope.ActiveCodeChange | StateScope.CodeDiagnosticsChange | StateScope.CodeDiagnosticsReset;

  public void BeginDiagnoseProgress() => Title = string.Format("{0} ({1})", _title, "Checking...".Localize());

  /// <summary>
  /// With no active code, or no diagnostics, the list is left empty.
  /// </summary>
  public void UpdateState(RCE rce) => Show(rce.ActiveState.ActiveCode?.Code?.Diagnostics ?? Enumerable.Empty<Diagnostic>());

  public override void ClearContents() => Show(Enumerable.Empty<Diagnostic>());

  public override void UpdateStyle(RCE rce)
  {
    base.UpdateStyle(rce);
    // Rows keep their diagnostic, so only their icons change here.
    foreach (var item in _root.Children.OfType<MessageTrayItem>())
      item.Image = IconOf(item.Diagnostic.Severity);
    _tree.UpdateTheme();
  }

  protected override void OnSizeChanged(EventArgs e)
  {
    base.OnSizeChanged(e);
    // The auto-sized column is stretched to the tray's width on each resize.
    _column.Width = Size.Width;
  }

  private void Show(IEnumerable<Diagnostic> diagnostics)
  {
    _root.Children.Clear();
    // OrderByDescending puts the highest severity value first; the sort is stable, so equal
    // severities keep their incoming order.
    foreach (var diag in diagnostics.OrderByDescending(d => d.Severity))
      _root.Children.Add(new MessageTrayItem(diag) { Image = IconOf(diag.Severity) });
    _tree.ReloadData();

    // For example, three diagnostics give "Diagnostics (3)", and none gives the plain title;
    // either way this replaces the "Checking..." note.
    Title = _root.Children.Count == 0 ? _title : string.Format("{0} ({1})", _title, _root.Children.Count);
    ContentUpdated();
  }

  /// <summary>
  /// The icon is null when no Theme is active or the theme has no compact icon for the severity.
  /// </summary>
  private static Image IconOf(DiagnosticSeverity severity) =>
    ThemeRegistry.ActiveTheme is Theme theme && theme.TryGetIcon(severity, out var icon, IconStyle.Default, IconSize.Compact) ? icon : null;
}
