/*
 * Connects the browser tree to its library. Expand and collapse events load or unload folder
 * contents, library change notifications trigger a refresh, and right-clicks select the clicked
 * item before the context menu opens. For lazily loading libraries, the tray is disabled and
 * header progress is shown while the load runs on a background thread, with the change listener
 * detached so the load's own changes do not trigger a refresh. Failures are logged, returned as a
 * failed Result and raised through ExpandError, and the failed node shows an error message child.
 */
using Eto.Forms;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;

using RhinoCodeEditor.Commands;
using RhinoCodeEditor.Editor.Controls;
using RhinoCodeEditor.Editor.Panels.Browsers.ContextMenus;

namespace RhinoCodeEditor.Editor.Panels.Browsers;

abstract partial class BaseBrowserLibraryTray<TTargetLibrary, TPath, TCode>
{
    #region Eto Events

    /// <inheritdoc/>
    protected async void OnItemExpanded(object sender, TreeGridViewItemEventArgs e)
    {
        // An async void handler: a failed result is raised as ExpandError instead of being thrown.
        var res = await ExpandItemAsync(e.Item);

        if (res.Failure)
            OnTreeExpandError(this, new(res));
    }

    /// <inheritdoc/>
    protected async void OnItemCollapsed(object sender, TreeGridViewItemEventArgs e)
    {
        var res = await ReduceItemAsync(e.Item);

        if (res.Failure)
            OnTreeExpandError(this, new(res));
    }

    /// <inheritdoc/>
    /// <remarks>
    /// This method is only supposed to be called from <see cref="OnMouseUp"/>.
    /// </remarks>
    protected virtual void OnItemContextMenu(BrowserTreeItem item) { }

    /// <summary>
    /// Associate the <see cref="ILibrary.Changed"/>.
    /// </summary>
    protected virtual void OnBeginListenForChanges(TTargetLibrary library){
        // A null library is ignored, so these calls can run before a library is set.
        if(library is null)
            return;
        
        library.Changed += OnLibraryChanged;
    }

    /// <inheritdoc cref="OnBeginListenForChanges"/>
    protected virtual void OnEndListenForChanges(TTargetLibrary library)
    {
        if(library is null)
            return;
        
        library.Changed -= OnLibraryChanged;
    }

    /// <summary>
    /// Update the tree item expand states.
    /// </summary>
    protected async Task SetExpandStatesAsync(ExpandStates states, IExpandable item)
    {
        if (states is null)
            return;

        if (item is null)
            throw new ArgumentNullException(nameof(item));

        // A snapshot of the children is walked, so changes made while awaiting do not disturb the
        // loop.
        foreach (var child in item.Expandables.ToArray())
        {
            // Only children recorded as expanded are opened; unrecorded ones are left alone, yet
            // the walk still descends into every child.
            if (states.TryGetValue(child, out var shouldExpand) && shouldExpand)
                await ExpandItemAsync(child);

            SetExpandStatesAsync(states, child);
        }
    }

    /// <summary>
    /// Expand the tree item.
    /// </summary>
    protected virtual async Task<Result> ExpandItemAsync(ITreeGridItem treeitem)
    {
        var res = Result.Ok;

        switch (treeitem)
        {
        case LibraryPathItem item:
            // Paths a lazily loading library has not yet loaded are loaded first; loaded paths and
            // other libraries go straight to filling the node.
            if (m_library is IFastLibrary fastLib && !fastLib.IsExpanded(item.Path))
            {
                Enabled = false;
                BeginRefresh();

                await Task.Run(() =>
                {
                    // The listener is detached around Expand and reattached even when Expand
                    // throws, because the exception is caught inside.
                    OnEndListenForChanges(m_library);

                    try
                    {
                        fastLib.Expand(item.Path);
                    }
                    catch(Exception ex)
                    {
                        RhinoCode.Logger.Error($"Error expanding path {item.Path} of library {fastLib} | {ex}");
                        res = Result.Fail(ex.Message, ex);
                    }

                    OnBeginListenForChanges(m_library);
                });

                EndRefresh();
                Enabled = true;
            }

            if (res.Success)
            {
                BeginRefresh();

                // Item is typed as LibraryPathItem, so this calls the abstract overload that
                // subclasses implement to build the node's children.
                var r = await ExpandItemAsync(item);
                res = r;

                if (res.Success)
                {
                    item.Expanded = true;
                    m_treeControl.ReloadItem(item);
                }
                else
                {
                    // Either failure leaves the node with the error message in place of its
                    // children.
                    item.Reset(m_errorExpandingMsg);
                }
                
                EndRefresh();
            }
            else
            {
                item.Reset(m_errorExpandingMsg);
            }

            break;
        // Plain URI nodes only change their flag; any other item type returns Ok unchanged.
        case LibraryUriItem item:
            item.Expanded = true;
            break;
        }

        return res;
    }

    /// <inheritdoc cref="ExpandItemAsync"/>
    protected virtual async Task<Result> ReduceItemAsync(ITreeGridItem treeitem)
    {
        var res = Result.Ok;

        switch (treeitem)
        {
        case LibraryPathItem item:
            // The node is reset to the placeholder before unloading, so it shows the expanding
            // message when reopened.
            item.Reset();

            if (m_library is IFastLibrary fastLib && fastLib.IsExpanded(item.Path))
            {
                Enabled = false;
                BeginRefresh();

                await Task.Run(() =>
                {
                    OnEndListenForChanges(m_library);
                    // Unloads the folder from the fast library; an exception here is logged and
                    // returned as a failed result.
                    try
                    {
                        fastLib.Reduce(item.Path);
                    }
                    catch(Exception ex)
                    {
                        RhinoCode.Logger.Error($"Error reducing path {item.Path} of library {fastLib} | {ex}");
                        res = Result.Fail(ex.Message, ex);
                    }

                    OnBeginListenForChanges(m_library);
                });

                EndRefresh();
                Enabled = true;
            }

            // The node is marked collapsed and reloaded even when Reduce failed; the failure is
            // still returned.
            item.Expanded = false;
            m_treeControl.ReloadItem(item);
            break;
        case LibraryUriItem item:
            item.Expanded = false;
            break;
        }

        return res;
    }

    protected virtual void OnTreeExpandError(object sender, ExpandErrorArgs e)
    {
        ExpandError?.Invoke(this, e);
    }

    #endregion
    #region Library Methods

    protected virtual void OnLibrarySet() { }

    protected virtual void OnLibraryChanged(ILibrary b)
    {
        // Changes that arrive while a refresh is pending are dropped, so a burst of changes yields
        // one refresh.
        if(m_updating)
            return;

        lock(m_libChangeLock)
            m_updating = true;

        // Posted to the UI thread; the listener is detached during the refresh, then selection is
        // updated and the flag cleared.
        Application.Instance.AsyncInvoke(async () =>
        {
            OnEndListenForChanges(m_library);
            await RefreshAsync();
            OnBeginListenForChanges(m_library);

            OnSelectionChanged();
            lock(m_libChangeLock)
                m_updating = false;
        });
    }

    #endregion
    #region Private Methods

    async Task SetLibrary(TTargetLibrary library)
    {
        // Setting the same instance does nothing; otherwise the old library's listener is removed
        // before the swap.
        if (m_library == library)
            return;

        if (m_library != null)
            OnEndListenForChanges(m_library);

        m_library = library;

        if (m_library is null)
        {
            ClearTree();
            OnLibrarySet();

            return;
        }

        var success = true;
        // First throws on a library with no paths. The first path is loaded inline here rather
        // than on a background thread; if loading fails the refresh is skipped, but listening and
        // OnLibrarySet still happen.
        var firstPath = m_library.GetPaths().First();

        if (m_library is IFastLibrary fastLib && !fastLib.IsExpanded(firstPath))
        {
            try
            {
                fastLib.Expand(firstPath);
            }
            catch(Exception e )
            {
                RhinoCode.Logger.Error($"Error expanding path {firstPath} of library {fastLib} | {e}");
                success = false;
            }
        }
        
        if(success)
            await RefreshAsync();
        
        OnBeginListenForChanges(m_library);

        OnLibrarySet();
    }

    #endregion
    #region Base Methods

    void OnMouseUp(object sender, MouseEventArgs e)
    {
        base.OnMouseUp(e);

        // Only alternate-button clicks on a BrowserTreeItem select that item, so SelectedPath and
        // SelectedCode reflect it when the context menu opens.
        if (!e.Buttons.HasFlag(MouseButtons.Alternate))
            return;

        var mouseCell = m_treeControl.GetCellAt(e.Location);
        if(mouseCell?.Item is not BrowserTreeItem mouseItem)
            return;
        
        m_treeControl.SelectedItem = mouseItem;
        OnItemContextMenu(mouseItem);
    }

    /// <inheritdoc/>
    protected override async void OnShown(EventArgs e)
    {
        base.OnShown(e);

        if (m_hasBeenShown)
            return;

        // Only a successful refresh marks the tray as shown, so a failed one is retried on the
        // next show.
        m_hasBeenShown = (await RefreshAsync()).Success;
    }
    
    protected void BeginRefresh(){ m_header.ShowProgress(RhinoCodeEditor.Controls.ControlTrayMessageKind.Warning); }
    protected void EndRefresh(){ m_header.ClearProgress(); }

    /// <inheritdoc/>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (m_library != null)
            {
                m_library.Changed -= OnLibraryChanged;
                m_library.Events = false;
                m_library = default;
            }

            m_treeControl.Expanded -= OnItemExpanded;
            m_treeControl.Collapsed -= OnItemCollapsed;

            m_treeControl.MouseUp -= OnMouseUp;
        }

        base.Dispose(disposing);
    }

    #endregion
}
