/*
 * Shows a storage library as a tree of folders and code items, with header buttons built from five
 * command objects and an optional filter box above the tree. ExploreAsync chooses or creates a
 * library, DropLibrary turns events off on the old one, AdoptLibrary turns them on for the new
 * one, and SetLibraryAsync swaps the tree into view. RefreshAsync rebuilds the root item and
 * expands it, with a search-criteria filter if one applies, then restores the previous expand
 * states. ExpandShelfAsync fills each folder, passing paths and codes through the browser filters
 * and the language-spec filter. The mouse handlers share the grabbed-item state that starts a drag
 * of a code item.
 */
using Eto.Drawing;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;
using Rhino.UI;
using RhinoCodeEditor.Commands;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Commands;
using RhinoCodeEditor.Resources;
using RhinoCodeEditor.Themes;
using Control = Eto.Forms.Control;
using GridColumn = Eto.Forms.GridColumn;
using HorizontalAlignment = Eto.Forms.HorizontalAlignment;
using TableCell = Eto.Forms.TableCell;
using TableLayout = Eto.Forms.TableLayout;
using TableRow = Eto.Forms.TableRow;
using TextBox = Eto.Forms.TextBox;
using TreeGridView = Eto.Forms.TreeGridView;
using UriKind = System.UriKind;
using BaseCommand = RhinoCodeEditor.Editor.Commands.BaseCommand;

namespace RhinoCodeEditor.Editor.Panels.Browsers;

#region Event args

/// <summary>
/// Holds a failed Result; the constructor throws ArgumentException for a successful one, so code
/// reading Result can rely on Success being false.
/// </summary>
internal sealed class ExpandErrorArgs : EventArgs
{
	public Result Result { get; }

	public ExpandErrorArgs(Result result)
	{
		if (result.Success)
			throw new ArgumentException("result must be a failure");

		Result = result;
	}
}

#endregion

/// <summary>
/// The change-directory command may be null, but the constructor calls CreateButton on the
/// open-less four (add, rename, remove) and stores open without null checks, so those must be
/// supplied.
/// </summary>
internal abstract class BaseExplorerTray<TChange, TOpen, TAdd, TRename, TRemove> : BaseBrowserLibraryTray, IOptionsControl, IStatedControl
	where TChange : BaseCommand where TOpen : BaseCommand where TAdd : BaseCommand where TRename : BaseCommand where TRemove : BaseCommand
{
	#region Item classes

	protected class ExplorerItemTheme :
		LibraryItemTheme
	{
	}

	protected class ExplorerItemDrawable :
		LibraryItemDrawable<BrowserTreeItem, ExplorerItemTheme>;

	protected class ExplorerItemCell :
		LibraryItemCell<ExplorerItemDrawable, BrowserTreeItem, ExplorerItemTheme>
	{
		protected override ExplorerItemDrawable CreateDrawable() =>
			new();
	}

	protected sealed class ExplorerRootItem :
		LibraryRootItem
	{
		public ExplorerRootItem(ILibrary library) :
			base(library)
		{
		}
	}

	protected sealed class ExplorerPathItem :
		LibraryPathItem
	{
		/// <summary>
		/// Uses the git folder icon when the folder holds a ".git" directory and the theme has that
		/// icon, otherwise the theme's icon for the path; if neither is found the Image from the
		/// base is kept. Values is set afterwards so the row shows the chosen image.
		/// </summary>
		public ExplorerPathItem(ILibrary library, ILibraryPath path) :
			base(path, false)
		{
			if (IsGitRepo(library, path) &&
				ThemeRegistry.ActiveTheme.TryGetIcon("editor.browsers.folder.git", out var gitImg))
				Image = gitImg;
			else if (ThemeRegistry.ActiveTheme
						.TryGetIcon(library, path, out var img))
				Image = img;

			Values = [Image, Title];
		}

		/// <summary>
		/// Resolves the path against the library and checks only absolute locations whose IsFile is
		/// true for a ".git" subdirectory on disk.
		/// </summary>
		private static bool IsGitRepo(ILibrary library, ILibraryPath path)
		{
			var dir = path.ToAbsolute(library);
			return dir.IsFile &&
				   Directory.Exists(System.IO.Path.Combine(dir.ToPath(), ".git"));
		}
	}

	protected sealed class ExplorerCodeItem :
		LibraryScriptItem
	{
		public ExplorerCodeItem(ICode code) :
			base(code)
		{
			Image = GetScriptImage();
			Values = [Image, Title];
		}

		/// <summary>
		/// Only StorageEntry codes are queried; QuerySpec runs on the thread pool and its return
		/// value is discarded, then the script image is recomputed and written into Values[0] so
		/// the drawn row matches the updated spec. Other codes are left unchanged.
		/// </summary>
		public async Task UpdateLanguageSpecAsync()
		{
			if (Code is StorageEntry entry)
			{
				// warning: slow
				_ = await Task.Run(() => entry.QuerySpec(true));

				Image = GetScriptImage();
				Values[0] = Image;
			}
		}
	}

	#endregion

	/// <summary>
	/// Distance in pointer units the mouse must travel from the press point before a drag starts; a
	/// 4-unit move does nothing, a 6-unit move starts the drag.
	/// </summary>
	private const int GRAB_OFFSET = 6;

	protected readonly TChange m_changeDirCommand;
	protected readonly TOpen m_openItemCommand;
	protected readonly TAdd m_addItemCmd;
	protected readonly TRename m_renameItemCommand;
	protected readonly TRemove m_removeItemCommand;

	/// <summary>
	/// The header selects between the two trays by number: OnLibrarySet and UpdateHeaderTray pass 2
	/// when IsReadOnly and 1 otherwise.
	/// </summary>
	protected readonly ControlBoardTray m_fullTray;
	protected readonly ControlBoardTray m_readOnlyTray;
	protected bool m_showSearch;

	protected readonly LibraryCell m_dataCell;
	protected readonly Control m_emptyTray;

	protected readonly SearchBox m_searchBox = new(500)
	{
		Padding = new Padding(4, 8, 4, 0),
		PlaceholderText = Localization.LocalizeString("Filter", 754)
	};

	protected readonly ControlBoard m_searchTextTray = new()
	{
		TopBorderThickness = 0,
		BottomBorderThickness = 1,
		DisplayPointerCursor = false,
		Height = Theme.HeaderHeight
	};

	/// <summary>
	/// Replaced by UpdateState when the editor's language spec changes, and read by FilterCodes for
	/// codes that no browser filter decided on.
	/// </summary>
	protected LanguageSpec m_langSpecFilter = LanguageSpec.Any;
	/// <summary>
	/// Holds criteria without a search term; TryGetCriteria combines it with the current search box
	/// text.
	/// </summary>
	protected ExplorerTrayCriteria m_criteriaOptions = ExplorerTrayCriteria.None;

	/// <summary>
	/// Set together on a primary press over a code item, and cleared on release, on the next press,
	/// and after each drag attempt.
	/// </summary>
	private ExplorerCodeItem? _grabbedItem;
	private PointF? _grabbedPosition;

	/// <summary>
	/// When not null, copied onto every library passed to AdoptLibrary before its events are turned
	/// on.
	/// </summary>
	protected LibraryEventFilter? m_eventFilter;

	public virtual OptionsScope OptionsScope { get; protected set; } =
		OptionsScope.EditorOptions;

	public virtual StateScope StateScope { get; protected set; } =
		StateScope.CurrentStateChange |
		StateScope.ExplorerSearchCriteriaChanged |
		StateScope.LanguageSpecChanged;

	public bool HasSearchTerm =>
		!string.IsNullOrWhiteSpace(m_searchBox.Text);

	public bool IsStorageSiteMutableLibrary =>
		m_library is IStorageSiteMutableLibrary;

	public event ExplorerTrayTermChangedHandler SearchCriteriaChanged;

	/// <summary>
	/// The change-directory button is created twice, once per tray, while add, rename and remove
	/// appear only in the full tray. SwapContents(false) shows the empty tray until a library is
	/// set, and OnLibrarySet runs last because it needs m_header's trays to exist.
	/// </summary>
	protected BaseExplorerTray(
		RCE rce,
		string header,
		TOpen openItemCmd, TAdd addItemCmd, TRename renameItemCmd, TRemove removeItemCmd,
		TChange changeDirCommand = null, bool showSearch = false)
		: base(header)
	{
		m_showSearch = showSearch;
		m_changeDirCommand = changeDirCommand;
		m_addItemCmd = addItemCmd;
		m_renameItemCommand = renameItemCmd;
		m_removeItemCommand = removeItemCmd;
		m_openItemCommand = openItemCmd;

		m_fullTray = m_header.CreateRightTray();
		m_readOnlyTray = m_header.CreateRightTray();

		if (m_changeDirCommand is not null)
		{
			m_fullTray.AddToTray(m_changeDirCommand.CreateButton());
			m_readOnlyTray.AddToTray(m_changeDirCommand.CreateButton());
		}

		m_fullTray.AddToTray(m_addItemCmd.CreateButton());
		m_fullTray.AddToTray(m_renameItemCommand.CreateButton());
		m_fullTray.AddToTray(m_removeItemCommand.CreateButton());

		// build search box
		if (m_showSearch)
		{
			var controlPadding = new Padding(0, 0, Theme.LayoutPadding, 0);
			m_searchTextTray.LeftTrayFit = true;
			m_searchTextTray.LeftTray.AddToTray(m_searchBox, true);
			m_searchTextTray.RightTray.Padding = controlPadding;
			// The clear button comes from the command registered in rce.ActiveCommands, not from
			// the commands passed in.
			m_searchTextTray.RightTray.AddToTray(
				rce.ActiveCommands
					.Find<ExplorerClearSearchCommand>()
					.CreateButton());
		}

		m_treeControl.MouseDoubleClick += OnTreeDoubleClick;
		m_treeControl.MouseDown += OnMouseDownOnTree;
		m_treeControl.MouseUp += OnMouseUpOnTree;
		m_treeControl.MouseMove += OnMouseMoveOnTree;
		m_dataCell = CreateCell();
		m_treeControl.Columns.Add(
			new GridColumn
			{
				DataCell = m_dataCell,
				AutoSize = true,
				Resizable = false,
				Editable = false,
				Expand = true
			});

		m_emptyTray = CreateEmptyTray();
		SwapContents(false);

		ShowExpanded = false;
		m_searchBox.TextChanged += OnSearchTermChanged;

		OnLibrarySet();
	}

	protected abstract ILibrary CreateLibrary(IStorageSite site, Uri directory, LanguageSpec languageSpec);

	protected virtual LibraryCell CreateCell()
	{
		return new ExplorerItemCell();
	}

	/// <summary>
	/// Returning null leaves the container without content while no library is set.
	/// </summary>
	protected virtual Control CreateEmptyTray() => null;

	/// <summary>
	/// The search row is stacked above the tree only when both the tree is shown and the tray was
	/// built with search; otherwise the tree or empty tray fills the container alone.
	/// </summary>
	private void SwapContents(bool showTree)
	{
		if (showTree && m_showSearch)
		{
			m_container.Content = new TableLayout
			{
				Rows =
				{
					m_searchTextTray,
					m_treeControl
				}
			};
		}
		else
		{
			m_container.Content = showTree
				? m_treeControl
				: m_emptyTray;
		}
	}

	public void FocusSearchBox()
	{
		m_searchBox.Focus();
	}

	public virtual IEnumerable<Template> QueryTemplates()
	{
		// A missing library or a null code list gives an empty sequence; the templates found still
		// pass through the browser and language filters.
		var items = (IEnumerable<Template>?)m_library?.GetCodes()?.OfType<Template>() ?? [];
		return FilterCodes(items).OfType<Template>();
	}

	protected override void BeginRefresh()
	{
		// The tree is disabled before SetInputBoxStates so the search box, which requires an
		// enabled tree, is disabled for the whole refresh.
		m_treeControl.Enabled = false;
		SetInputBoxStates();
		base.BeginRefresh();
	}

	protected override void EndRefresh()
	{
		// Re-enables the tree first so SetInputBoxStates can turn the search box back on.
		base.EndRefresh();
		m_treeControl.Enabled = true;
		SetInputBoxStates();
	}

	/// <summary>
	/// No filter is produced when criteria cannot be built or equal ExplorerTrayCriteria.Any, so
	/// the unfiltered traversal is used.
	/// </summary>
	protected override bool TryGetLibraryFilter(out ILibraryFilter? filter)
	{
		filter = null;

		if (TryGetCriteria(out var criteria) &&
			criteria != ExplorerTrayCriteria.Any)
		{
			filter = new SearchCriteriaLibraryFilter(criteria);
			return true;
		}
		return false;
	}
	
    /// <summary>
    /// Expand states are captured from the old root before it is replaced. If expansion fails,
    /// DataStore keeps the previous tree and the failed Result is returned; with no library the
    /// tree is cleared and Ok is returned.
    /// </summary>
    protected override async Task<Result> RefreshAsync()
    {
	    var res = Result.Ok;
		if (m_library is not null)
		{
			m_treeControl.Enabled = false;
			BeginRefresh();
			var expandStates = m_root?.GetExpandStates();
			m_root = new ExplorerRootItem(m_library);
			if (TryGetLibraryFilter(out var filter))
			{
				if ((res = await ExpandItemAsync(m_root, filter)) .Success)
				{
					await SetExpandStatesAsync(expandStates, m_root, filter);
					m_treeControl.DataStore = m_root;
				}
			}
			else
			{
				if ((res = await ExpandItemAsync(m_root))
				    .Success) 
				{
					await SetExpandStatesAsync(expandStates, m_root);
					m_treeControl.DataStore = m_root;
				}
			}
			EndRefresh();
			m_treeControl.Enabled = true;
		}
		else
		{
			ClearTree();
		}
        
        return res;
	}

	/// <summary>
	/// Errors thrown by Traverse are logged and returned as a failed Result rather than thrown; the
	/// filtered overload below does the same.
	/// </summary>
	protected override Task<Result> ExpandPathItemAsync(LibraryPathItem item)
	{
		try
		{
			// expand child paths/codes and update tree
			var shelf = m_library.Traverse(item.Path);
			return ExpandShelfAsync(item, shelf);
		}
		catch (Exception ex)
		{
			RhinoCode.Logger.Error($"Error refreshing library item: {item} | {ex}");
			return Task.FromResult(Result.Fail(ex.Message, ex));
		}
	}

	protected override Task<Result> ExpandPathItemAsync(LibraryPathItem item, ILibraryFilter filter)
	{
		try
		{
			// expand child paths/codes and update tree
			var shelf = m_library.Traverse(item.Path, filter);
			return ExpandShelfAsync(item, shelf);
		}
		catch (Exception ex)
		{
			RhinoCode.Logger.Error($"Error refreshing library item: {item} | {ex}");
			return Task.FromResult(Result.Fail(ex.Message, ex));
		}
	}
	
	/// <summary>
	/// Clears existing children, then adds folders followed by codes, each group sorted by its
	/// filter method. Each code's language spec is awaited one at a time before it is added, so
	/// large folders expand slowly. The result is always Ok.
	/// </summary>
	private async Task<Result> ExpandShelfAsync(LibraryPathItem item, ILibraryShelf shelf)
	{	    
		item.Children.Clear();

		foreach (var p in FilterPaths(shelf.GetPaths()))
		{
			var pi = new ExplorerPathItem(m_library, p);
			item.Children.Add(pi);
		}

		foreach (var c in FilterCodes(shelf.GetCodes()))
		{
			var ci = new ExplorerCodeItem(c);
			await ci.UpdateLanguageSpecAsync();

			item.Children.Add(ci);
		}
		
		return Result.Ok;
	}

	protected override void OnLibrarySet()
	{
		base.OnLibrarySet();
		m_header.SetRightTray(IsReadOnly ? 2 : 1);
	}

	/// <summary>
	/// Each path is checked against m_filters in order and the first filter answering Include or
	/// Exclude decides; any other answer falls through to the next filter, and a path no filter
	/// decides on is kept. Excluded paths become default and are dropped by OfType, which skips
	/// nulls.
	/// </summary>
	protected virtual IEnumerable<TPath> FilterPaths<TPath>(
		IEnumerable<TPath> paths)
		where TPath : ILibraryPath
	{
		return paths
			.Select(p =>
			{
				foreach (var f in m_filters)
				{
					switch (f.InspectPath(p))
					{
						case BrowserFilterAction.Include:
							return p;
						case BrowserFilterAction.Exclude:
							return default;
					}
				}
				return p;
			})
			.OfType<TPath>()
			.OrderBy(p => p, new LibraryPathSorterByUriEndpoint());
	}

	/// <summary>
	/// Uses the same first-deciding-filter rule as FilterPaths. Undecided codes with
	/// LanguageSpec.Any are kept only when they have a Uri with a project server; other undecided
	/// codes are kept when m_langSpecFilter matches them. A filter answering Include keeps a code
	/// even if its language does not match. Results are ordered by Title.
	/// </summary>
	protected virtual IEnumerable<TCode> FilterCodes<TCode>(
		IEnumerable<TCode> codes)
		where TCode : ICode
	{
		return codes
			.Select(c =>
			{
				foreach (var f in m_filters)
				{
					switch (f.InspectCode(c))
					{
						case BrowserFilterAction.Include:
							return c;
						case BrowserFilterAction.Exclude:
							return default;
					}
				}

				// any language allowed
				if (c.LanguageSpec == LanguageSpec.Any)
				{
					// but we need to offer code we can handle
					var uri = c.Uri;
					if (uri is not null && RhinoCode.ProjectServers.HasServerFor(uri))
						return c;

					return default;
				}

				// language spec visibility
				if (m_langSpecFilter.Matches(c.LanguageSpec))
					return c;

				return default;
			})
			.OfType<TCode>()
			.OrderBy(c => c.Title);
	}

	#region Control.

	public override void UpdateStyle(RCE rce)
	{
		base.UpdateStyle(rce);

		// A new item theme is assigned on each style update so the cells draw with the active
		// theme.
		m_dataCell.ItemTheme = new ExplorerItemTheme();

		m_searchTextTray.UpdateTheme();

		MatchTrayColors();
	}

	/// <summary>
	/// Filters are replaced before refreshing; the refresh task is started without being awaited.
	/// </summary>
	public virtual void UpdateOptions(RCE rce)
	{
		UpdateFilters(rce.ActiveOptions.BrowserFilters);
		RefreshAsync();
	}
	
	/// <summary>
	/// The tray is enabled only while idling, editing, playing forever or debugging.
	/// SetInputBoxStates runs after Enabled changes so the search box follows, and a language-spec
	/// change refreshes only when a library is loaded.
	/// </summary>
	public virtual void UpdateState(RCE rce)
	{
		var state = rce.ActiveState;
		var change = state.CurrentChange;

		switch (state.CurrentState)
		{
			case EditorState.Idling:
			case EditorState.EditingCode:
			case EditorState.PlayingForeverCode:
			case EditorState.DebuggingCode:
				Enabled = true;
				break;
			default:
				Enabled = false;
				break;
		}

		SetInputBoxStates();

		// language spec change
		if (change.LanguageSpecChanged)
		{
			m_langSpecFilter = state.LanguageSpec;

			if (HasLibrary)
				RefreshAsync();
		}
	}

	/// <summary>
	/// Colors the clear-button tray like the search field so the two look like one input in both
	/// enabled and disabled states.
	/// </summary>
	private void MatchTrayColors()
	{
		var enabled = m_searchBox.Enabled;
		var theme = ThemeRegistry.ActiveTheme;
		m_searchTextTray.RightTray.BackgroundColor = enabled ? theme.ActiveEntryFieldColor : theme.EntryFieldColor;
	}

	#endregion

	#region Drag/drop.

	private void OnMouseDownOnTree(object sender, MouseEventArgs args)
	{
		_grabbedPosition = null;
		_grabbedItem = null;

		// left mouse
		if (args.Buttons == MouseButtons.Primary)
		{
			var cell = m_treeControl.GetCellAt(args.Location).Item;
			if (cell is ExplorerCodeItem item)
			{
				_grabbedPosition = args.Location;
				_grabbedItem = item;
			}
		}
	}

	private void OnMouseUpOnTree(object sender, MouseEventArgs e)
	{
		_grabbedPosition = null;
		_grabbedItem = null;
	}

	/// <summary>
	/// Relative item URIs are resolved against the library base for the tooltip. A drag needs a
	/// grabbed code item and a move of at least GRAB_OFFSET; the data carries the code URI and the
	/// open command's ID as text. The grab is cleared afterwards even when the code has no URI, so
	/// each press starts at most one drag.
	/// </summary>
	private void OnMouseMoveOnTree(object sender, MouseEventArgs args)
	{
		OnMouseMove(args);

		var cursorCell = m_treeControl.GetCellAt(args.Location).Item;
		if (cursorCell is BrowserTreeItem item &&
		    item.Uri is not null)
			SetTooltip(item.Uri.IsAbsoluteUri
				? item.Uri
				: new Uri(m_library.Base, item.Uri));

		// check for pre-requisite conditions that must be satisfied to
		// even consider dragging this item 
		if (!_grabbedPosition.HasValue || _grabbedPosition.Value.Distance(args.Location) < GRAB_OFFSET)
			return;

		var enc = _grabbedItem.Code.Uri;
		if (enc is not null)
		{
			var data = new DataObject
			{
				Uris = [enc],
				Text = m_openItemCommand.ID
			};

			// Start a drag'n'drop with a reference to the clicked tree view (`this`) and the associated file.
			// This always uses the move drag effect.
			m_treeControl.DoDragDrop(data, DragEffects.Move);
		}

		//set grabbed state to null so we can't drag an empty box
		_grabbedPosition = null;
		_grabbedItem = null;
	}

	#endregion

	#region Logic.

	/// <summary>
	/// Returns false only when the same library instance is already loaded; otherwise the old
	/// library is dropped, the new one adopted and set, and the header tray updated. Both drop and
	/// adopt ignore null.
	/// </summary>
	public async Task<bool> ExploreAsync(ILibrary library = null)
	{
		// any change?
		if (HasLibrary /* current library */ &&
		    ReferenceEquals(m_library, library) /* new library? */)
			return false;

		// swap new library in, dropping exiting, but keeping same directory
		DropLibrary(m_library);
		AdoptLibrary(library);

		// set it
		await SetLibraryAsync(library);
		OnSelectionChanged();

		UpdateHeaderTray();
		return true;
	}

	/// <summary>
	/// A null directory resets to the empty tray. The same directory, compared after
	/// ToDirectoryUri, returns false without change. Only the first storage site for the URI is
	/// tried, and it must report the directory as existing; creation errors are logged, reported
	/// through rce, and return false.
	/// </summary>
	protected async Task<bool> ExploreAsync(RCE rce, Uri directory)
	{
		// null path = reset
		if (directory is null)
		{
			// swap null library
			DropLibrary(m_library);
			ResetLibrary();

			OnSelectionChanged();
			UpdateHeaderTray();
			return true;
		}

		// same directory?
		if (HasLibrary &&
		    m_library.Base.Equals(directory.ToDirectoryUri()))
			return false;

		// find an associated storage site
		var site = RhinoCode.StorageSites
			.OfUri(directory)
			.FirstOrDefault();
		if (site is not null &&
			site.Exists(directory))
		{
			// create library
			try
			{
				DropLibrary(m_library);
				var library = CreateLibrary(
					site,
					directory,
					LanguageSpec.Any);

				AdoptLibrary(library);

				await SetLibraryAsync(library);
				OnSelectionChanged();

				UpdateHeaderTray();
				return true;
			}
			catch (Exception ex)
			{
				RhinoCode.Logger.Error($"Error listing templates directory entries | {ex}");
				rce.NotifyError("Error exploring directory");
				return false;
			}
		}
		return false;
	}

    /// <summary>
    /// The event filter is assigned before Events is turned on, so the library's events are
    /// filtered from the start.
    /// </summary>
    protected virtual void AdoptLibrary(ILibrary? library)
    {
	    if (library is null)
		    return;
	    
		// new library adoption
		if (m_eventFilter is not null)
			library.EventsFilter = m_eventFilter.Value;

		library.Events = true;
    }

    protected virtual void DropLibrary(ILibrary? library)
    {
		if (library is null)
			return;

		// old library detachment
		library.Events = false;
	}

	protected override Task SetLibraryAsync(ILibrary? library)
	{
		// Shows the tree before the base sets the library; ResetLibrary below does the reverse
		// with the empty tray.
		SwapContents(true);
		return base.SetLibraryAsync(library);
	}
	
	protected override void ResetLibrary()
	{
		SwapContents(false);
		base.ResetLibrary();
	}

	protected void UpdateHeaderTray()
	{
		// either readonly or full tray is displayed at all times
		m_header.SetRightTray(IsReadOnly ? 2 : 1);
	}

	/// <summary>
	/// Raises SearchCriteriaChanged only when the current options and text produce criteria.
	/// </summary>
	protected void OnSearchTermChanged(object sender, EventArgs e)
	{
		if (TryGetCriteria(out var criteria))
			SearchCriteriaChanged?.Invoke(criteria);
	}

	protected void SetInputBoxStates()
	{
		// The search box is usable only with a library loaded, the tray enabled and the tree not
		// refreshing.
		m_searchBox.Enabled = HasLibrary && Enabled && m_treeControl.Enabled;

		MatchTrayColors();
	}

	/// <summary>
	/// The handler is detached and AllowTextChanged turned off while the text is set, so showing
	/// given criteria does not raise SearchCriteriaChanged again; any error display is cleared.
	/// </summary>
	protected void SetInputBoxContents(ExplorerTrayCriteria criteria)
	{
		m_searchBox.TextChanged -= OnSearchTermChanged;
		{
			m_searchBox.AllowTextChanged = false;
			m_searchBox.ShowError(false);

			m_searchBox.Text = criteria.SearchTerm;

			m_searchBox.AllowTextChanged = true;
		}
		m_searchBox.TextChanged += OnSearchTermChanged;
	}

	/// <summary>
	/// Stores the criteria stripped of their search term; if that fails, the previous options are
	/// kept.
	/// </summary>
	protected void SetCriteriaOptions(ExplorerTrayCriteria criteria)
	{
		if (criteria.TryWithNoSearch(out var noSearch))
			m_criteriaOptions = noSearch;
	}
	
	protected bool TryGetCriteria(out ExplorerTrayCriteria criteria)
	{
		if (m_criteriaOptions.TryWithSearch(m_searchBox.Text, out criteria))
			return true;

		return false;
	}

	/// <summary>
	/// Runs the open command on any double-click in the tree, whatever row is under the pointer.
	/// </summary>
	protected void OnTreeDoubleClick(object sender, MouseEventArgs e)
	{
		m_openItemCommand.Execute();
	}

	protected override void OnShown(EventArgs e)
	{
		base.OnShown(e);
		UpdateHeaderTray();
		MatchTrayColors();
	}

	#endregion

	/// <summary>
	/// Detaches the handlers that the constructor attached to the search box and tree.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			m_searchBox.TextChanged -= OnSearchTermChanged;
			m_treeControl.MouseDoubleClick -= OnTreeDoubleClick;
			
			m_treeControl.MouseDown -= OnMouseDownOnTree;
			m_treeControl.MouseUp -= OnMouseUpOnTree;
			m_treeControl.MouseMove -= OnMouseMoveOnTree;
		}
		
		base.Dispose(disposing);
	}
}
