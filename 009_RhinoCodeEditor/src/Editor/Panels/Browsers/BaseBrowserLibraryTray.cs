using System.ComponentModel;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodeEditor.Editor.Panels.Browsers;

abstract partial class BaseBrowserLibraryTray<TTargetLibrary, TPath, TCode> : BaseBrowserTreeTray
    where TTargetLibrary : class, ILibrary
    where TPath : ILibraryPath
    where TCode : ICode
{
    /// <summary>
    /// Set while a change-triggered refresh is queued or running, so further Changed events are
    /// dropped until it ends.
    /// </summary>
    protected bool m_updating;
    protected bool m_hasBeenShown;
    /// <summary>
    /// Guards writes to m_updating, which are made from library events and from the UI thread.
    /// </summary>
    protected object m_libChangeLock = new object();
    
    protected static readonly string m_errorExpandingMsg = Rhino.UI.Localization.LocalizeString("Error Expanding", 0x2B3 /*691*/);

    protected TTargetLibrary m_library;
    protected LibraryRootItem m_rootItem;
    /// <summary>
    /// A set, so the same filter given twice is held once.
    /// </summary>
    protected ICollection<BrowserFilter> m_filters = new HashSet<BrowserFilter>();

    protected BaseBrowserLibraryTray(string header) : base(header)
    {
        m_treeControl.Expanded += OnItemExpanded;
        m_treeControl.Collapsed += OnItemCollapsed;

        m_treeControl.MouseUp += OnMouseUp;
    }

    #region Protected

    /// <summary>
    /// Updates the tree and/or other components using the <see cref="m_library"/>.
    /// </summary>
    protected abstract Task<Result> RefreshAsync();

    /// <summary>
    /// Update and add a message item if the expanding process fails.
    /// </summary>
    protected abstract Task<Result> ExpandItemAsync(LibraryPathItem item);

    #endregion
    #region Properties

    /// <summary>
    /// The library currently set on this instance.
    /// </summary>
    public TTargetLibrary Library
    {
        get => m_library;
        // The setter starts SetLibrary and does not await it; the refresh may still be running
        // when the setter returns.
        protected set => SetLibrary(value);
    }

    /// <summary>
    /// A flag indicating whether the library currently set will allow changes on the files.
    /// </summary>
    public bool IsReadOnly => (m_library as IStorageSiteMutableLibrary)?.IsReadOnly ?? true;

    /// <summary>
    /// A flag indicating whether this instance has been set with a <see cref="ILibrary"/> instance.
    /// </summary>
    public bool HasLibrary => Library != null;

    /// <summary>
    /// A flag indicating whether there is a selected item.
    /// </summary>
    public bool HasSelectedPath => SelectedPath != null;

    /// <summary>
    /// A flag indicating whether there is a selected script.
    /// </summary>
    public bool HasSelectedCode => SelectedCode != null;

    /// <summary>
    /// A library path for the directory of the selected script or the actually selected directory.
    /// </summary>
    public TPath SelectedPath
    {
        // Gives the folder itself when a folder is selected, or the parent folder when a script is
        // selected; anything else gives the default value.
        get
        {
            switch (m_treeControl.SelectedItem)
            {
            case LibraryPathItem path:
                return path.Path;

            case LibraryScriptItem script when script.Parent is LibraryPathItem path:
                return path.Path;

            default:
                return default;
            }
        }
    }

    /// <summary>
    /// A code instance that was actually selected by the user (if any).
    /// </summary>
    public TCode SelectedCode
    {
        // Default when nothing is selected, a folder is selected, or the script's code is not of
        // type TCode.
        get => m_treeControl.SelectedItem is LibraryScriptItem script && script.Code is TCode code ? code : default;
    }

    #endregion
    #region Events

    /// <summary>
    /// Raised when expanding or collapsing a tree item fails.
    /// </summary>
    public event EventHandler<ExpandErrorArgs> ExpandError;

    #endregion

    #region Base Methods

    /// <inheritdoc/>
    protected override void ClearContents() => ClearTree();

    protected virtual void UpdateFilters(IEnumerable<BrowserFilter> filters)
    {
        // Replaces the whole filter set with a copy, so later changes to the caller's sequence are
        // not seen here.
        m_filters = new HashSet<BrowserFilter>(filters);
    }

    /// <inheritdoc/>
    public override void UpdateStyle(RCE rce)
    {
        base.UpdateStyle(rce);

        if (m_library is null)
            return;

        // Not awaited; a style change starts a refresh and returns at once. Skipped while no
        // library is set.
        RefreshAsync();
    }

    /// <inheritdoc/>
    public override bool HasContent => m_library != null && base.HasContent;

    protected bool ShowExpanded { get; set; } = true;

    #endregion
}
