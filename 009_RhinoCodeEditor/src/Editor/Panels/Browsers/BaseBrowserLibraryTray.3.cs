/*
 * Base tray that shows one library as a tree of folders and scripts, with the library type fixed
 * by the subclass. Assigning Library moves the change subscription to the new library, expands a
 * fast library at its first path, refreshes and calls OnLibraryChanged. Folder nodes start with an
 * Expanding placeholder child, and collapsing a folder resets it so the next expand can fill it
 * again. Library change events are queued to the UI thread, where the tree is refreshed and
 * selection listeners are notified.
 */
using System.Diagnostics.CodeAnalysis;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodeEditor.Editor.Panels.Browsers;

[SuppressMessage("Style", "IDE1006:Naming Styles")]
internal abstract class BaseBrowserLibraryTray<TTargetLibrary>
  : BaseBrowserTreeTray
  where TTargetLibrary : class, ILibrary
{
  protected object m_libLock = new();
  protected TTargetLibrary m_library;

  protected bool ShowExpanded { get; set; } = true;

  protected BaseBrowserLibraryTray(RCECommands cmds, string header)
    : base(cmds, header)
  {
    // The column has a single ImageTextCell, which reads the image from value slot 0 and the text
    // from slot 1; the item classes below fill those slots.
    m_treeControl.Columns.Add(new GridColumn {
      DataCell = new ImageTextCell {
        ImageIndex = 0,
        TextIndex = 1
      },
      AutoSize = true,
      Resizable = false,
      Editable = false,
      Expand = true
    });
    m_treeControl.Expanded += OnItemExpanded;
    m_treeControl.Collapsed += OnItemCollapsed;
  }

  protected abstract void OnLibraryChanged();

  protected virtual void OnItemExpanded(object sender, TreeGridViewItemEventArgs e) { }

  /// <summary>
  /// Change notifications are detached during the background expansion, so changes it raises don't
  /// each trigger a refresh, and are reattached once it finishes.
  /// </summary>
  protected async Task ExpandLibraryAsync(IFastLibrary fastLib, ILibraryPath path)
  {
    EndListenForChanges(m_library);

    await Task.Run(() => fastLib.Expand(path));

    BeginListenForChanges(m_library);
  }

  protected void BeginListenForChanges(TTargetLibrary library)
  {
    library.Changed += UpdateTreeDataStore;
  }

  protected void EndListenForChanges(TTargetLibrary library)
  {
    library.Changed -= UpdateTreeDataStore;
  }

  void OnItemCollapsed(object sender, TreeGridViewItemEventArgs e)
  {
    if (e.Item is LibraryPathItem iter)
    {
      iter.Reset();
      m_treeControl.ReloadItem(iter);
    }
  }

  /// <summary>
  /// Changed may fire off the UI thread, so the refresh and the selection notification are queued
  /// onto it with InvokeAsync.
  /// </summary>
  void UpdateTreeDataStore(ILibrary library)
  {
    Application.Instance.InvokeAsync(() => {
      Refresh();
      OnSelectionChanged();
    });
  }

  #region Properties
  public TTargetLibrary Library
  {
    get => m_library;
    protected set
    {
      // Assigning the same library again does nothing. Otherwise the setter detaches the old
      // library, stores the new one, expands its first path if it is a fast library that is not
      // yet expanded, refreshes, reattaches, and then notifies the subclass.
      if (m_library == value)
        return;

      if (m_library is not null)
        EndListenForChanges(m_library);

      m_library = value;
      var path = m_library.Paths.First();

      if (m_library is IFastLibrary fastLib && !fastLib.IsExpanded(path))
        fastLib.Expand(path);

      Refresh();

      if (m_library is not null)
        BeginListenForChanges(m_library);

      OnLibraryChanged();
    }
  }

  /// <summary>
  /// True when there is no library, when the library is not an IStoredLibrary, or when the stored
  /// library reports itself read-only.
  /// </summary>
  public bool IsReadOnly => m_library is not IStoredLibrary lib || lib.IsReadOnly;

  public bool HasLibrary => Library is not null;

  public bool HasSelectedItem => m_treeControl.SelectedItem is LibraryScriptItem;

  public Uri SelectedPath
  {
    get => m_treeControl.SelectedItem is LibraryPathItem item ? item.Uri : default;
  }

  /// <summary>
  /// Yields a template only when the selected node is a script item whose code is a Template; any
  /// other selection gives null.
  /// </summary>
  public Template SelectedScript
  {
    get => m_treeControl.SelectedItem is LibraryScriptItem item &&
           item.Code is Template script ? script :
           default;
  }

  #endregion

  protected override void Dispose(Boolean disposing)
  {
    if (disposing)
    {
      // Besides detaching the handler, this turns off the library's events and drops the
      // reference, so later calls see no library.
      if (m_library is not null)
      {
        m_library.Changed -= this.UpdateTreeDataStore;
        m_library.Events = false;
        m_library = default;
      }
      m_treeControl.Expanded -= OnItemExpanded;
      m_treeControl.Collapsed -= OnItemCollapsed;
    }

    base.Dispose(disposing);
  }

  # region Tray Events
  public override void ClearContents() => ClearTree();

  public override void UpdateStyle(RCE rce)
  {
    base.UpdateStyle(rce);
    // Without a library there is nothing to redraw, so only the base styling is applied.
    if (m_library is null)
      return;

    Refresh();
    OnSelectionChanged();
  }

  public override bool HasContent => m_library is not null && base.HasContent;

  #endregion

  #region Items
  protected class LibraryPathItem<TPath>
    : BrowserTreeItem
    where TPath : ILibraryPath
  {
    public TPath Path { get; protected set; }
    private readonly LibraryPathExpandingItem _expanding = new();

    public LibraryPathItem(TPath path)
    {
      Path = path;
      Uri = path.Uri;

      // The folder icon comes from the theme that is active at construction; if the lookup fails,
      // the node has no image.
      if (RhinoCodeEditor
            .Themes
            .ThemeRegistry
            .ActiveTheme
            .TryGetIcon(
              "rhinocode.editor.panels.browsers.trays.folder",
              out var icon,
              size: RhinoCodeEditor.Themes.IconSize.Compact))
      {
        Image = icon;
      }
      Title = Uri.GetResourceTitle();
      // The placeholder gives the node an expander before its real children are loaded, and
      // IsEmpty reports true while it is still there.
      Children.Add(_expanding);
    }

    public bool IsEmpty => Children.Contains(_expanding);

    public override void Reset()
    {
      base.Reset();
      Children.Add(_expanding);
    }
  }

  protected class LibraryPathItem
    : LibraryPathItem<ILibraryPath>
  {
    public LibraryPathItem(ILibraryPath path)
      : base(path)
    { }
  }

  protected class LibraryPathExpandingItem : BrowserTreeItem
  {
    public LibraryPathExpandingItem()
    {
      Uri = StorageExtensions.EmptyUri;
      Values = [null, "Expanding"];
    }
  }

  protected class LibraryScriptItem : BrowserTreeItem
  {
    public ICode Code { get; }

    public LibraryScriptItem(ICode code)
    {
      Uri = code.Uri;
      if (RhinoCodeEditor
        .Themes
        .ThemeRegistry
        .ActiveTheme
        .TryGetIcon(
          code.LanguageSpec,
          out var icon,
          size: RhinoCodeEditor.Themes.IconSize.Compact))
      {
        Image = icon;
      }

      Title = code.Title;
      Code = code;
    }
  }
  #endregion
}
