using RhinoCodeEditor.Controls;

namespace RhinoCodeEditor.Editor.Panels.Browsers;

/// <summary>
/// A browser tray showing one library as a tree whose folders are filled when they are expanded.
/// A fast library loads a folder off the UI thread first; a change the library raises rebuilds
/// the tree, keeping the folders that were open.
/// </summary>
internal abstract partial class BaseBrowserLibraryTray : BaseBrowserTreeTray, ICodeBrowser
{
    protected static readonly string m_errorExpandingMsg = LOC.STR("Error Expanding");

    protected ILibrary m_library;
    protected LibraryRootItem m_root;
    /// <summary>
    /// A set, so the same filter given twice is held once.
    /// </summary>
    protected ICollection<BrowserFilter> m_filters = new HashSet<BrowserFilter>();
    protected bool m_hasBeenShown;

    /// <summary>
    /// Set while a change-triggered refresh is queued or running, so further changes are dropped
    /// until it ends.
    /// </summary>
    private bool _updating;
    private readonly object _libChangeLock = new object();

    protected BaseBrowserLibraryTray(string header) : base(header)
    {
        m_treeControl.Expanded += OnItemExpanded;
        m_treeControl.Collapsed += OnItemCollapsed;
        m_treeControl.MouseUp += OnTreeMouseUp;
    }

    #region Properties

    /// <summary>
    /// Only a mutable storage-site library that says so is writable.
    /// </summary>
    public bool IsReadOnly => (m_library as IStorageSiteMutableLibrary)?.IsReadOnly ?? true;

    public bool HasLibrary => m_library is not null;

    public bool HasSelectedCode => TryGetSelectedCode(out ICode _);

    /// <summary>
    /// New folders start collapsed unless a tray says otherwise.
    /// </summary>
    protected bool ShowExpanded { get; set; } = true;

    public override bool HasContent => m_library is not null && base.HasContent;

    #endregion

    #region Selection

    /// <summary>
    /// The library shown, when it is one the editor can change through its storage site.
    /// </summary>
    public bool TryGetLibrary(out IStorageSiteMutableLibrary library)
    {
        library = m_library as IStorageSiteMutableLibrary;
        return library is not null;
    }

    public bool TryGetLibrary<TLibrary>(out TLibrary library) where TLibrary : class
    {
        library = m_library as TLibrary;
        return library is not null;
    }

    public bool HasSelectedPath => TryGetSelectedPath(out ILibraryPath _);

    /// <summary>
    /// The selected folder, or the folder of the selected code.
    /// </summary>
    public bool TryGetSelectedPath(out ILibraryPath path)
    {
        path = m_treeControl.SelectedItem switch
        {
            LibraryPathItem item => item.Path,
            LibraryScriptItem { Parent: LibraryPathItem parent } => parent.Path,
            _ => null,
        };
        return path is not null;
    }

    public bool TryGetSelectedPath<TPath>(out TPath path) where TPath : class
    {
        path = TryGetSelectedPath(out ILibraryPath p) ? p as TPath : null;
        return path is not null;
    }

    public bool TryGetSelectedCode(out ICode code)
    {
        code = (m_treeControl.SelectedItem as LibraryScriptItem)?.Code;
        return code is not null;
    }

    public bool TryGetSelectedCode<TCode>(out TCode code) where TCode : class
    {
        code = TryGetSelectedCode(out ICode c) ? c as TCode : null;
        return code is not null;
    }

    #endregion

    #region Events

    /// <summary>
    /// Raised when expanding or collapsing a tree item fails.
    /// </summary>
    public event EventHandler<ExpandErrorArgs> ExpandError;

    #endregion

    #region Tree

    /// <summary>
    /// Rebuilds the tree from the library.
    /// </summary>
    protected abstract Task<Result> RefreshAsync();

    /// <summary>
    /// Fills the children of a folder.
    /// </summary>
    protected abstract Task<Result> ExpandPathItemAsync(LibraryPathItem item);

    protected abstract Task<Result> ExpandPathItemAsync(LibraryPathItem item, ILibraryFilter filter);

    /// <summary>
    /// The filter the tray's search asks for; none by default.
    /// </summary>
    protected virtual bool TryGetLibraryFilter(out ILibraryFilter filter)
    {
        filter = null;
        return false;
    }

    protected virtual void UpdateFilters(IEnumerable<BrowserFilter> filters)
    {
        // A copy, so later changes to the caller's sequence are not seen here.
        m_filters = new HashSet<BrowserFilter>(filters ?? Enumerable.Empty<BrowserFilter>());
    }

    /// <summary>
    /// Expands a row: a folder of a fast library is loaded on a worker thread first (with the tray
    /// disabled and library changes unheard), then filled by the tray. A folder that fails shows a
    /// single "Error Expanding" row.
    /// </summary>
    protected virtual Task<Result> ExpandItemAsync(ITreeGridItem treeitem) => ExpandCoreAsync(treeitem, null);

    /// <summary>
    /// As <see cref="ExpandItemAsync(ITreeGridItem)"/>, the folder filled with what the filter passes.
    /// </summary>
    protected virtual Task<Result> ExpandItemAsync(ITreeGridItem treeitem, ILibraryFilter filter) => ExpandCoreAsync(treeitem, filter);

    private async Task<Result> ExpandCoreAsync(ITreeGridItem treeitem, ILibraryFilter filter)
    {
        var res = Result.Ok;

        switch (treeitem)
        {
        case LibraryPathItem item:
            if (m_library is IFastLibrary fastLib && (filter is not null || !fastLib.IsExpanded(item.Path)))
            {
                Enabled = false;
                BeginRefresh();

                var library = m_library;
                await Task.Run(() =>
                {
                    OnEndListenForChanges(library);
                    try
                    {
                        if (filter is null)
                            fastLib.Expand(item.Path);
                        else
                            fastLib.Expand(item.Path, filter);
                    }
                    catch (Exception ex)
                    {
                        RhinoCode.Logger.Error($"Error expanding path {item.Path} of library {fastLib} | {ex}");
                        res = Result.Fail(ex.Message, ex);
                    }
                    OnBeginListenForChanges(library);
                });

                EndRefresh();
                Enabled = true;
            }

            if (res.Success)
            {
                BeginRefresh();
                res = filter is null ? await ExpandPathItemAsync(item) : await ExpandPathItemAsync(item, filter);
                EndRefresh();
            }

            if (res.Success)
            {
                item.Expanded = true;
                // Rows of a tree not shown yet (a refresh replaying the open folders) are shown
                // with their new root.
                if (IsShown(item))
                    m_treeControl.ReloadItem(item);
            }
            else
            {
                item.Reset(m_errorExpandingMsg);
            }
            break;

        case LibraryUriItem item:
            item.Expanded = true;
            break;
        }

        return res;
    }

    /// <summary>
    /// Collapses a row: a folder goes back to its placeholder and a fast library forgets it.
    /// </summary>
    protected virtual async Task<Result> ReduceItemAsync(ITreeGridItem treeitem)
    {
        var res = Result.Ok;

        switch (treeitem)
        {
        case LibraryPathItem item:
            item.Reset();

            if (m_library is IFastLibrary fastLib && fastLib.IsExpanded(item.Path))
            {
                var library = m_library;
                await Task.Run(() =>
                {
                    OnEndListenForChanges(library);
                    try
                    {
                        fastLib.Reduce(item.Path);
                    }
                    catch (Exception ex)
                    {
                        RhinoCode.Logger.Error($"Error reducing path {item.Path} of library {fastLib} | {ex}");
                        res = Result.Fail(ex.Message, ex);
                    }
                    OnBeginListenForChanges(library);
                });
            }

            item.Expanded = false;
            m_treeControl.ReloadItem(item);
            break;

        case LibraryUriItem item:
            item.Expanded = false;
            break;
        }

        return res;
    }

    private bool IsShown(ITreeGridItem item)
    {
        while (item.Parent is not null)
            item = item.Parent;
        return ReferenceEquals(item, m_treeControl.DataStore);
    }

    protected Task SetExpandStatesAsync(ExpandStates states, ILibraryExpandable item) => SetExpandStatesAsync(states, item, null);

    /// <summary>
    /// Expands again the rows the states record as expanded, level by level.
    /// </summary>
    protected async Task SetExpandStatesAsync(ExpandStates states, ILibraryExpandable item, ILibraryFilter filter)
    {
        if (states is null)
            return;

        if (item is null)
            throw new ArgumentNullException(nameof(item));

        // Copied, since expanding a child replaces its own children while the loop runs.
        foreach (var child in item.Expandables.ToArray())
        {
            if (states.TryGetValue(child, out var expanded) && expanded)
            {
                var res = filter is null ? await ExpandItemAsync(child) : await ExpandItemAsync(child, filter);
                if (res.Success)
                    await SetExpandStatesAsync(states, child, filter);
            }
        }
    }

    #endregion

    #region Library

    /// <summary>
    /// Shows the library: its first folder is loaded, the tree built and its changes heard.
    /// </summary>
    protected virtual async Task SetLibraryAsync(ILibrary library)
    {
        if (ReferenceEquals(m_library, library))
            return;

        OnEndListenForChanges(m_library);
        m_library = library;
        m_root = null;

        if (library is null)
        {
            ClearTree();
            OnLibrarySet();
            return;
        }

        var success = true;
        var firstPath = library.GetPaths().First();
        if (library is IFastLibrary fastLib && !fastLib.IsExpanded(firstPath))
        {
            try
            {
                fastLib.Expand(firstPath);
            }
            catch (Exception ex)
            {
                RhinoCode.Logger.Error($"Error expanding path {firstPath} of library {fastLib} | {ex}");
                success = false;
            }
        }

        if (success)
            await RefreshAsync();

        OnBeginListenForChanges(library);
        OnLibrarySet();
    }

    /// <summary>
    /// Shows no library.
    /// </summary>
    protected virtual void ResetLibrary()
    {
        OnEndListenForChanges(m_library);
        m_library = null;
        m_root = null;
        ClearTree();
        OnLibrarySet();
    }

    protected virtual void OnLibrarySet() { }

    protected virtual void OnBeginListenForChanges(ILibrary library)
    {
        if (library is not null)
            library.Changed += OnLibraryChanged;
    }

    protected virtual void OnEndListenForChanges(ILibrary library)
    {
        if (library is not null)
            library.Changed -= OnLibraryChanged;
    }

    /// <summary>
    /// A change may come off the UI thread: the refresh runs on the UI thread, unheard by the
    /// library meanwhile; changes raised while one is pending are dropped.
    /// </summary>
    protected virtual void OnLibraryChanged(ILibrary library)
    {
        lock (_libChangeLock)
        {
            if (_updating)
                return;
            _updating = true;
        }

        Application.Instance.AsyncInvoke(async () =>
        {
            var current = m_library;
            OnEndListenForChanges(current);
            try
            {
                await RefreshAsync();
            }
            finally
            {
                OnBeginListenForChanges(current);
                lock (_libChangeLock)
                    _updating = false;
            }

            OnSelectionChanged();
        });
    }

    #endregion

    #region Tray

    public override void ClearContents() => ClearTree();

    public override void UpdateStyle(RCE rce)
    {
        base.UpdateStyle(rce);

        if (m_library is null)
            return;

        // A style change rebuilds the rows with the new theme's icons.
        _ = RefreshAsync();
    }

    protected virtual void BeginRefresh() => m_header.ShowProgress(ControlBoardMessageKind.Information, string.Empty);

    protected virtual void EndRefresh() => m_header.ClearProgress();

    protected virtual void OnItemContextMenu(BrowserTreeItem item) { }

    protected virtual void OnTreeExpandError(object sender, ExpandErrorArgs e) => ExpandError?.Invoke(this, e);

    private async void OnItemExpanded(object sender, TreeGridViewItemEventArgs e)
    {
        var res = TryGetLibraryFilter(out var filter) ? await ExpandItemAsync(e.Item, filter) : await ExpandItemAsync(e.Item);
        if (res.Failure)
            OnTreeExpandError(this, new ExpandErrorArgs(res));
    }

    private async void OnItemCollapsed(object sender, TreeGridViewItemEventArgs e)
    {
        var res = await ReduceItemAsync(e.Item);
        if (res.Failure)
            OnTreeExpandError(this, new ExpandErrorArgs(res));
    }

    /// <summary>
    /// The alternate button selects the row under the pointer and opens its context menu.
    /// </summary>
    private void OnTreeMouseUp(object sender, MouseEventArgs e)
    {
        if (!e.Buttons.HasFlag(MouseButtons.Alternate))
            return;

        if (m_treeControl.GetCellAt(e.Location)?.Item is not BrowserTreeItem item)
            return;

        m_treeControl.SelectedItem = item;
        OnItemContextMenu(item);
    }

    /// <summary>
    /// The tree is first built when the tray is first shown; a failed build is tried again on the
    /// next show.
    /// </summary>
    protected override async void OnShown(EventArgs e)
    {
        base.OnShown(e);

        if (m_hasBeenShown)
            return;

        m_hasBeenShown = (await RefreshAsync()).Success;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (m_library is not null)
            {
                OnEndListenForChanges(m_library);
                m_library.Events = false;
                m_library = null;
            }

            m_treeControl.Expanded -= OnItemExpanded;
            m_treeControl.Collapsed -= OnItemCollapsed;
            m_treeControl.MouseUp -= OnTreeMouseUp;
        }

        base.Dispose(disposing);
    }

    #endregion
}
