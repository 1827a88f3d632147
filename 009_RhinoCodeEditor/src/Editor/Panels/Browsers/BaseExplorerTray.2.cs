/*
 * Abstract browser tray that shows a code library as a tree and lets the user open or drag its
 * scripts. The constructor places the supplied commands in two header trays, with change-directory
 * in both and add, rename and remove only in the full one. It also hooks the tree's mouse events,
 * and OnLibrarySet then shows the tray that matches whether the library is read-only. Refreshing
 * rebuilds the tree from the library, listing folders before scripts and restoring expanded nodes.
 * Exploring swaps the library by switching events off on the old one and on for the new. A
 * primary-button press on a script followed by enough movement starts a drag.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RhinoCodeEditor.Editor.Commands;
using Eto.Drawing;
using RhinoCodeEditor.Extensions;
using Eto.Forms;
using RhinoCodeEditor.Themes;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodeEditor.Editor.Panels.Browsers;

internal abstract class BaseExplorerTray : BaseBrowserLibraryTray<ILibrary, ILibraryPath, Template>, IStatedControl
{
    /// <summary>
    /// Supplied by the subclass; only the change-directory command may be null, since the others
    /// are used unconditionally.
    /// </summary>
    protected readonly BaseCommand m_changeDirCommand;
    protected readonly BaseCommand m_addItemCmd;
    protected readonly BaseCommand m_renameItemCmd;
    protected readonly BaseCommand m_removeItemCmd;
    protected readonly BaseCommand m_openCommand;

    /// <summary>
    /// Alternative header trays; OnLibrarySet passes 2 to SetRightTray when the library is
    /// read-only and 1 otherwise.
    /// </summary>
    protected readonly RhinoCodeEditor.Controls.ControlTray.Tray m_fullTray;
    protected readonly RhinoCodeEditor.Controls.ControlTray.Tray m_readonlyTray;

    /// <summary>
    /// Minimum pointer travel from the press point before a drag starts.
    /// </summary>
    private static readonly int s_grabOffset = 6;

    /// <summary>
    /// Grab state: recorded on a primary-button press over a script item and cleared on release, on
    /// every new press and once a drag attempt is made.
    /// </summary>
    private ExplorerCodeItem _grabbedItem;
    private PointF? _grabbedPosition;

    protected abstract ILibrary CreateLibrary(IStorageSite site, Uri directory, Rhino.Runtime.Code.Languages.LanguageSpec languageSpec);

    protected BaseExplorerTray(string header,
        BaseCommand changeDirCommand, BaseCommand addItemCmd,
        BaseCommand renameItemCmd, BaseCommand removeItemCmd,
        BaseCommand openItemCmd) : base(header)
    {
        m_changeDirCommand = changeDirCommand;
        m_addItemCmd = addItemCmd;
        m_renameItemCmd = renameItemCmd;
        m_removeItemCmd = removeItemCmd;
        m_openCommand = openItemCmd;

        m_fullTray = m_header.CreateRightTray();
        m_readonlyTray = m_header.CreateRightTray();

        // Build edit trays
        if (m_changeDirCommand != null)
        {
            m_fullTray.AddToTray(m_changeDirCommand.CreateButton(true), false);
            // Each tray gets its own button because one control can sit in only one container.
            m_readonlyTray.AddToTray(m_changeDirCommand.CreateButton(true), false);
        }

        m_fullTray.AddToTray(m_addItemCmd.CreateButton(true), false);
        m_fullTray.AddToTray(m_renameItemCmd.CreateButton(true), false);
        m_fullTray.AddToTray(m_removeItemCmd.CreateButton(true), false);

        m_treeControl.MouseDoubleClick += OnTreeDoubleClick;
        m_treeControl.MouseDown += OnMouseDownOnTree;
        m_treeControl.MouseUp += OnMouseUpOnTree;
        m_treeControl.MouseMove += OnMouseMoveOnTree;

        m_treeControl.Columns.Add(
            new GridColumn
            {
                DataCell = new LibraryItemCell<BrowserTreeItem, LibraryItemDrawable<BrowserTreeItem>>(),
                // Force autosize, the bug caused by the size of a hidden column wasn't calculated correctly when loading the window.
                AutoSize = true, Resizable = false, Editable = false, Expand = true
            }
        );

        // Default
        ShowExpanded = false;
        // Runs once here so the visible header tray matches the initial library state.
        OnLibrarySet();
    }

    public bool IsStoredLibrary => m_library is IStoredLibrary;

    /// <summary>
    /// With a library, the old root's expand states are cached before a new root is built and
    /// expanded. Only on success does the tree switch to the new root, so a failed expand leaves
    /// the old tree on screen. With no library the tree is cleared and true is returned.
    /// </summary>
    protected override async Task<bool> RefreshAsync()
    {
        // Skip if empty library
        var isOk = true;
        if (m_library != null)
        {
            // Cache state
            var expandStates = m_rootItem?.GetExpandStates();

            m_rootItem = new LibraryRootItem(m_library);
            isOk = await ExpandItemAsync(m_rootItem);
            if (isOk)
            {
                m_treeControl.DataStore = m_rootItem;
                // Expand cached state
                SetExpandStatesAsync(expandStates, m_rootItem);
            }
        }
        else
        {
            ClearTree();
        }

        return isOk;
    }

    /// <summary>
    /// Children are cleared first, so a failure leaves the item with only what was added before the
    /// exception. Folders come first, sorted by endpoint title, then scripts by title; for example
    /// folders "b" and "a" with script "c" list as a, b, c. Errors are logged and false is
    /// returned.
    /// </summary>
    protected override Task<bool> RefreshAsync(LibraryPathItem item)
    {
        item.Children.Clear();

        try
        {
            // Sort all sub paths
            var subShelves = m_library.Traverse(item.Path);
            foreach (var vPath in subShelves.Paths.OrderBy(c => c.Uri.GetEndpointTitle()))
            {
                item.Children.Add(new ExplorerPathItem(m_library, vPath));
            }
            foreach (var vCode in subShelves.Codes.OrderBy(c => c.Title))
            {
                item.Children.Add(new ExplorerCodeItem(vCode));
            }
            return Task.FromResult(true);
        }
        catch (Exception e)
        {
            RhinoCode.Logger.Error($"Error refreshing library item: {item} | {e}");
            return Task.FromResult(false);
        }
    }

    protected override void OnLibrarySet()
    {
        base.OnLibrarySet();

        // Show correct header tray
        m_header.SetRightTray(IsReadOnly ? 2 : 1);
    }

    /// <summary>
    /// The tray is enabled while idling, editing, playing forever or debugging, and disabled while
    /// initializing, restoring, playing once or profiling.
    /// </summary>
    public virtual void UpdateState(RCE rce)
    {
        var state = rce.ActiveState;

        switch (state.CurrentState)
        {
            case RCEState.State.Initializing:
            {
                this.Enabled = false;
                break;
            }
            case RCEState.State.Idling:
            case RCEState.State.EditingCode:
            {
                this.Enabled = true;
                break;
            }
            case RCEState.State.RestoringCode:
            case RCEState.State.PlayingCode:
            {
                this.Enabled = false;
                break;
            }
            case RCEState.State.PlayingForeverCode:
            case RCEState.State.DebuggingCode:
            {
                this.Enabled = true;
                break;
            }
            case RCEState.State.ProfilingCode:
            {
                this.Enabled = false;
                break;
            }
        }

        // When the editor's language spec stops matching the library's, the library adopts the
        // editor's spec and the tree is refreshed, so the listing follows the active language.
        if (HasLibrary && !state.LanguageSpec.Matches(Library.LanguageSpec))
        {
            Library.LanguageSpec = state.LanguageSpec;
            RefreshAsync();
        }
    }

    /// <summary>
    /// Every press clears any earlier grab, and only a primary-button press over a script item
    /// records a new one.
    /// </summary>
    private void OnMouseDownOnTree(object sender, MouseEventArgs args)
    {
        _grabbedPosition = null;
        _grabbedItem = null;
        if (args.Buttons != MouseButtons.Primary)
        {
            return;
        }

        if (m_treeControl.GetCellAt(args.Location).Item is not ExplorerCodeItem { } item)
        {
            return;
        }

        _grabbedPosition = args.Location;
        _grabbedItem = item;
    }

    private void OnMouseUpOnTree(object sender, MouseEventArgs e)
    {
        _grabbedPosition = null;
        _grabbedItem = null;
    }

    private void OnMouseMoveOnTree(object sender, MouseEventArgs args)
    {
        base.OnMouseMove(args);

        // Tooltips etc
        if (m_treeControl.GetCellAt(args.Location).Item is BrowserTreeItem { Uri: { } } item)
        {
            // Relative item URIs are resolved against the library's base for the tooltip, while
            // absolute ones are shown as they are.
            SetTooltip(item.Uri.IsAbsoluteUri ? item.Uri : new Uri(m_library.Base, item.Uri));
        }

        // Drag & Drop
        if (_grabbedPosition is null ||
            _grabbedPosition.Value.Distance(args.Location) < s_grabOffset)
        {
            return;
        }

        // Check if item is draggable
        var itemUri = _grabbedItem.Code.Uri;
        if (itemUri is not null)
        {
            // Create a data object for the item that will be dragged
            var dataObject = new DataObject
            {
                Uris = new[] { itemUri },
                Text = m_openCommand.ID
            };
            m_treeControl.DoDragDrop(dataObject, DragEffects.Move);
        }

        // Cleared even when the script has no URI, so one press yields at most one drag attempt.
        _grabbedPosition = null;
        _grabbedItem = null;
    }

    /// <summary>
    /// Returns false when this library is already shown. DropLibrary returns true in every case, so
    /// the old library's events are always switched off and the new one is adopted. Passing null,
    /// the default, clears the library.
    /// </summary>
    public bool Explore(ILibrary library = null)
    {
        // No after updates to library
        if (HasLibrary && Library == library)
        {
            return false;
        }

        var isOk = false;

        // Release if not null
        if (DropLibrary(Library))
        {
            // Take over events
            AdoptLibrary(library);
            // Update
            Library = library;

            OnSelectionChanged();
            isOk = true;
        }

        return isOk;
    }

    /// <summary>
    /// Returns false for a null directory, for the directory already shown, for no storage site or
    /// a missing directory, and when DropDirectoryLibrary refuses. That method repeats the match
    /// test after normalizing with ToDirectoryUri.
    /// </summary>
    protected bool Explore(RCE rce, Uri directory)
    {
        // Directory?
        if (directory is null)
        {
            return false;
        }

        // No after updates to library
        if (HasLibrary && Library.Base.Equals(directory))
        {
            return false;
        }


        var isOk = false;

        // Get site
        var site = rce.LaunchOptions.StorageSite;
        // Verify that directory exists
        if (site is not null && site.Exists(directory))
        {
            // Release if not null
            if (DropDirectoryLibrary(Library, directory))
            {
                try
                {
                    // Make new directory
                    var library = CreateLibrary(site, directory, Rhino.Runtime.Code.Languages.LanguageSpec.Any);
                    // Take over events
                    AdoptLibrary(library);
                    // Update
                    Library = library;
                    // Signal change
                    OnSelectionChanged();
                    isOk = true;
                }
                catch (Exception e)
                {
                    // Unlikely
                    RhinoCode.Logger.Error($"Error listing templates directory entries | {e}");
                    rce.NotifyError("Error exploring directory");
                }
            }
        }

        // Done here!
        return isOk;
    }

    /// <summary>
    /// A double-click anywhere on the tree runs the open command; the command decides what to open.
    /// </summary>
    protected void OnTreeDoubleClick(object sender, MouseEventArgs e)
    {
        m_openCommand.Execute();
    }


    /// <summary>
    /// Returns false for null; otherwise it switches on the library's change events.
    /// </summary>
    protected static bool AdoptLibrary(ILibrary library)
    {
        if (library is null)
        {
            return false;
        }

        library.Events = true;
        return true;
    }

    /// <summary>
    /// Returns true when there is nothing to release. Returns false when the library already sits
    /// at the normalized directory, leaving its events on. Otherwise it switches the events off and
    /// returns true.
    /// </summary>
    protected static bool DropDirectoryLibrary(ILibrary library, Uri directory)
    {
        if (library is null)
        {
            return true;
        }
        if (library.Base.Equals(directory.ToDirectoryUri()))
        {
            return false;
        }
        library.Events = false;
        return true;
    }

    protected static bool DropLibrary(ILibrary library)
    {
        if (library is null)
        {
            return true;
        }
        library.Events = false;
        return true;
    }

    /// <summary>
    /// Detaches the four tree handlers attached in the constructor.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            m_treeControl.MouseDoubleClick -= OnTreeDoubleClick;
            m_treeControl.MouseDown -= OnMouseDownOnTree;
            m_treeControl.MouseUp -= OnMouseUpOnTree;
            m_treeControl.MouseMove -= OnMouseMoveOnTree;
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Folder node that uses the theme's icon for this library and path when one exists. Its row
    /// values are image then title, which the single cell draws.
    /// </summary>
    protected class ExplorerPathItem : LibraryPathItem
    {
        public ExplorerPathItem(ILibrary library, ILibraryPath path) : base(path, false)
        {
            if (ThemeRegistry.ActiveTheme.TryGetIcon(
                    library, path, out var icon,
                    IconStyle.Default, IconSize.Compact))
            {
                Image = icon;
            }
            Values = new object[]
            {
                Image,
                Title
            };
        }
    }

    /// <summary>
    /// Script node whose row values are image then title, in the same layout as folder nodes.
    /// </summary>
    protected class ExplorerCodeItem : LibraryScriptItem
    {

        public ExplorerCodeItem(ICode code) : base(code)
        {
            Values = new object[]
            {
                Image,
                Title
            };
        }

        /// <summary>
        /// The data object carries the script's URI only when it has one; otherwise it is returned
        /// empty.
        /// </summary>
        public DataObject CreateDataObject()
        {
            var dataObject = new DataObject();

            var itemUri = Code.Uri;
            if (itemUri is not null)
            {
                dataObject.Uris = new[] { itemUri };
            }

            return dataObject;
        }
    }
}
