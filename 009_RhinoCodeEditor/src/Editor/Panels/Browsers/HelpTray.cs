/*
 * Shows a tree of editor libraries, taken from the Python 2 language and from each registered
 * platform, which are expanded lazily and filtered by help search criteria. Changes to the search
 * text and the match options are turned into HelpTrayCriteria and raised through
 * SearchCriteriaChanged. When the editor's active state reports a help criteria change,
 * UpdateState copies the options and text back and expands every expanded root library again with
 * the resulting filter. Each path item remembers the filter it was last expanded with; child
 * expansions inherit it through TryGetFilter, and the context menu toggles it. RefreshAsync
 * rebuilds the root rows from scratch, guarded by _refreshing, and runs again when Python 2
 * becomes ready, a platform registers after the tray was shown, or the style changes.
 */
using Eto.Drawing;
using Eto.Forms;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Guest;
using RhinoCodeEditor.Extensions;
using RhinoCodeEditor.Platform.Support;
using RhinoCodeEditor.Themes;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.UI;
using Color = Eto.Drawing.Color;
using Image = Eto.Drawing.Image;

namespace RhinoCodeEditor.Editor.Panels.Browsers
{
  internal sealed partial class HelpTray : BaseBrowserLibraryTray, IStatedControl
  {
    /// <summary>
    /// Root tree item whose children are the library rows; RefreshAsync clears and refills it and
    /// then assigns it as the tree's data store.
    /// </summary>
    private readonly BrowserTreeItem _root;

    private readonly SearchBox _searchBox;
    private readonly ControlBoard _searchTextTray;
    private readonly ItemCell _dataCell;

    /// <summary>
    /// Tooltip for the filter button drawn on a row; the enable/disable pairs below label the
    /// context menu toggle, depending on whether the item's last filter is Any.
    /// </summary>
    private readonly static string s_toggleSearchFilterTooltip = Localization.LocalizeString("Toggle Filter", 755);
    private readonly static string s_enableSearchFilterTooltip = Localization.LocalizeString("Enable Filter", 756);
    private readonly static string s_disableSearchFilterTooltip = Localization.LocalizeString("Disable Filter", 758);
    private readonly static string s_enableChildSearchFilterTooltip = Localization.LocalizeString("Filter all child items using active filter", 757);
    private readonly static string s_disableChildSearchFilterTooltip = Localization.LocalizeString("Show all available child items. No filtering", 619);

    private readonly static string s_openInBrowserMenuText = Localization.LocalizeString("Open Help In Browser", 620);

    /// <summary>
    /// Cached match options with no search term of their own; TryGetCriteria combines them with the
    /// current search box text each time criteria are needed.
    /// </summary>
    private HelpTrayCriteria _criteriaOptions = HelpTrayCriteria.None;

    /// <summary>
    /// Set while RefreshAsync runs, so a second call returns at once instead of clearing the root
    /// during a build; UpdateStyle also checks it.
    /// </summary>
    private bool _refreshing;
    /// <summary>
    /// When false, RefreshAsync skips platform libraries flagged IsLegacy.
    /// </summary>
    private bool _hasLegacyLibs;

    public void FocusSearchBox() => _searchBox.Focus();

    public void ShowError() => _searchBox.ShowError(true);

    public bool HasLegacyLibraries => _hasLegacyLibs;

    /// <summary>
    /// The search options the match toggles set: each change is published as the help search
    /// criteria, as a change of the search term is, and the search runs again.
    /// </summary>
    public bool MatchCase
    {
      get => _criteriaOptions.MatchCase;
      // Options are built with an empty term because TryGetCriteria adds the search box text
      // later, so typing and toggling share one path. Setting the same value still publishes
      // again.
      set => PublishCriteriaOptions(new HelpTrayCriteria(string.Empty) { MatchCase = value, MatchMethod = MatchMethod, MatchProperty = MatchProperty });
    }

    public bool MatchMethod
    {
      get => _criteriaOptions.MatchMethod;
      set => PublishCriteriaOptions(new HelpTrayCriteria(string.Empty) { MatchCase = MatchCase, MatchMethod = value, MatchProperty = MatchProperty });
    }

    public bool MatchProperty
    {
      get => _criteriaOptions.MatchProperty;
      set => PublishCriteriaOptions(new HelpTrayCriteria(string.Empty) { MatchCase = MatchCase, MatchMethod = MatchMethod, MatchProperty = value });
    }

    /// <summary>
    /// Stores the options first so that OnSearchTermChanged builds criteria from them. That handler
    /// only raises SearchCriteriaChanged; the search itself runs in UpdateState once the active
    /// state reports the change.
    /// </summary>
    private void PublishCriteriaOptions(HelpTrayCriteria options)
    {
      _criteriaOptions = options;
      OnSearchTermChanged(this, EventArgs.Empty);
    }

    public Task ToggleLegacyLibraries()
    {
      // The flag alone changes nothing on screen; the refresh rebuilds the root list so that
      // legacy libraries appear or vanish.
      _hasLegacyLibs = !_hasLegacyLibs;
      return RefreshAsync();
    }

    /// <summary>
    /// HelpTreeLibraryItem derives from HelpTreePathItem, so library rows match the first test.
    /// Returns null when nothing, or another item type, is selected.
    /// </summary>
    public EditorLibrary? GetSelectedLibrary()
    {
      if (m_treeControl.SelectedItem is HelpTreePathItem pi)
        return pi.Library;
      if (m_treeControl.SelectedItem is HelpTreeEntryItem ei)
        return ei.Library;
      return null;
    }

    /// <summary>
    /// Path items take the card from their Path and entry items from their Code; null when there is
    /// no EditorLibraryCard.
    /// </summary>
    public EditorLibraryCard? GetSelectedCard()
    {
      if (m_treeControl.SelectedItem is HelpTreePathItem pi && pi.Path.Card is EditorLibraryCard pc)
        return pc;
      if (m_treeControl.SelectedItem is HelpTreeEntryItem ei && ei.Code.Card is EditorLibraryCard ec)
        return ec;
      return null;
    }

    /// <summary>
    /// Restricts the state updates this tray receives to help search criteria changes.
    /// </summary>
    StateScope IStatedControl.StateScope { get; } = StateScope.HelpSearchCriteriaChanged;

    /// <summary>
    /// Options are cached before the box text is set, so the Search that follows builds its filter
    /// from both new values; Search is started without being awaited.
    /// </summary>
    public void UpdateState(RCE rce)
    {
      var state = rce.ActiveState;
      if (state.CurrentChange.HelpSearchCriteriaChanged)
      {
        SetCriteriaOptions(state.ActiveHelpSearchCriteria);
        SetInputBoxContents(state.ActiveHelpSearchCriteria);
        _ = Search();
      }
    }

    /// <summary>
    /// Snapshot of theme values; UpdateStyle builds a new one so icon size and text colour follow
    /// the active theme.
    /// </summary>
    private sealed class ItemTheme : LibraryItemTheme
    {
      public readonly IconSet FilterIcon = new IconSet("controls.filter", IconSize.Compact);
      public readonly Size FilterIconSize = Size.Empty;
      public readonly Color VersionTextColor = Colors.Black;

      public ItemTheme()
      {
        var theme = ThemeRegistry.ActiveTheme;
        FilterIcon.UpdateTheme();
        FilterIconSize = theme.GetIconSize(IconSize.Compact);
        VersionTextColor = theme.TextColor;
      }
    }

    private sealed class ItemDrawable : LibraryItemDrawable<BrowserTreeItem, ItemTheme>
    {
      /// <summary>
      /// Default Version, 0.0; a library whose version equals it gets no version label.
      /// </summary>
      private static readonly Version s_emptyVer = new Version();

      private readonly Action<BrowserTreeItem> _action;

      /// <summary>
      /// True while the pointer is inside _filterButtonRect; OnMouseUp uses it to decide whether a
      /// release counts as a filter button click.
      /// </summary>
      private bool _filterButtonHover;
      private bool _hasFilter;

      private RectangleF _filterButtonRect = RectangleF.Empty;

      public ItemDrawable(Action<BrowserTreeItem> action)
      {
        _action = action;
      }

      /// <summary>
      /// A drawable is rebound to new items, so hover and filter state from the previous item must
      /// be cleared.
      /// </summary>
      protected override void OnItemSet()
      {
        _filterButtonRect = RectangleF.Empty;
        _filterButtonHover = false;
        _hasFilter = false;
        base.OnItemSet();
      }

      protected override void OnMouseMove(MouseEventArgs e)
      {
        base.OnMouseMove(e);
        // Hover is tracked only on selected rows or rows marked as filtered; on other rows the
        // button area is ignored.
        if (IsSelected || _hasFilter)
        {
          _filterButtonHover = _filterButtonRect.Contains(e.Location);
          if (_filterButtonHover)
            ToolTip = s_toggleSearchFilterTooltip;
          Invalidate();
        }
      }

      protected override void OnMouseLeave(MouseEventArgs e)
      {
        base.OnMouseLeave(e);
        _filterButtonHover = false;
        ToolTip = null;
        Invalidate();
      }

      protected override void OnMouseDown(MouseEventArgs e)
      {
        base.OnMouseDown(e);
        if (IsSelected || _hasFilter)
        {
          // A press over the button is marked handled instead of being treated as a normal row
          // press.
          if (_filterButtonHover)
          {
            e.Handled = true;
          }
        }
      }

      protected override void OnMouseUp(MouseEventArgs e)
      {
        base.OnMouseUp(e);
        // The action fires on release and relies on the hover state computed at the last mouse
        // move.
        if (_filterButtonHover)
        {
          _action(Item);
        }
      }

      /// <summary>
      /// Library root rows get the custom layout with a version label; other path rows use the base
      /// drawing.
      /// </summary>
      private void DrawLibraryPathItem(PaintEventArgs e, Size maxSize, HelpTreePathItem helpLibItem)
      {
        if (helpLibItem is HelpTreeLibraryItem hli)
          DrawLibraryItem(e, maxSize, hli);
        else
          DrawItem(e, maxSize);
      }

      /// <summary>
      /// Lays out icon, title and version from left to right, separated by LayoutSpacing, and stops
      /// as soon as x reaches the width. Values[0] and Values[1] are the Image and Title set by the
      /// item constructors.
      /// </summary>
      private void DrawLibraryItem(PaintEventArgs e, Size maxSize, HelpTreeLibraryItem helpLibItem)
      {
        var gfx = e.Graphics;

        var x = Theme.LayoutSpacing;
        if (x >= maxSize.Width)
          return;

        // Image
        if (helpLibItem.Values[0] is Image img)
        {
          // Centres the image vertically: with a 24 high row and a 16 high image, y = 4.
          var y = Convert.ToInt32((maxSize.Height - img.Height) / 2F);
          gfx.DrawImage(img, x, y);
          x += img.Width;
        }
        x += Theme.LayoutSpacing;

        if (x >= maxSize.Width)
          return;

        // Text
        var text = helpLibItem.Values[1] as string;
        var font = SystemFonts.Default();
        var textSize = (Size)gfx.MeasureString(font, text);
        var textY = Convert.ToInt32((maxSize.Height - textSize.Height) / 2F);
        gfx.DrawText(font,
          IsSelected ? ItemTheme.AccentActiveTextBrush : ItemTheme.ActiveTextBrush,
          x, textY,
          text.FitText(font, (maxSize.Width - x)));
        // x advances by the full measured width even when FitText clipped the title, so a clipped
        // title pushes x past the width and the version is skipped.
        x += textSize.Width;
        x += Theme.LayoutSpacing;

        if (x >= maxSize.Width)
          return;

        // Version
        var v = helpLibItem.Library.Version;
        // Version's == compares by value, so any library reporting 0.0 gets no label.
        if (v == s_emptyVer)
          return;

        // Only major and minor are shown: version 8.2.1 renders as "v8.2".
        var vText = $"v{v.Major}.{v.Minor}";
        var versionFont = SystemFonts.Default();
        var vSize = (Size)gfx.MeasureString(versionFont, vText);
        // The version label is drawn only when it fits whole; it is never clipped.
        if ((x + vSize.Width) > maxSize.Width)
          return;

        int yPos = Convert.ToInt32((maxSize.Height - vSize.Height) / 2);
        gfx.DrawText(versionFont, m_theme.VersionTextColor, x, yPos, vText);
      }
    }

    private sealed class ItemCell : LibraryItemCell<ItemDrawable, BrowserTreeItem, ItemTheme>
    {
      private readonly Action<BrowserTreeItem> _action;

      /// <summary>
      /// Keeps the row action so that every drawable the cell creates receives it.
      /// </summary>
      public ItemCell(Action<BrowserTreeItem> action) => _action = action;

      protected override ItemDrawable CreateDrawable() => new ItemDrawable(_action);
    }

    private class HelpTreePathItem : LibraryPathItem<EditorLibraryPath>
    {
      /// <summary>
      /// Serialises Expand and the snapshot of this path's children, because expansions run on the
      /// thread pool and a search can start one while another is still running.
      /// </summary>
      private readonly object _expandLock = new object();

      public HelpTreePathItem(EditorLibrary library, EditorLibraryPath path) : base(path, false)
      {
        Library = library;
        Title = path.Title;
        if (ThemeRegistry.ActiveTheme.TryGetIcon(library, path, out var icon, IconStyle.Default, IconSize.Compact))
          Image = icon;
        Values = new object[] { Image, Title };
      }

      public EditorLibrary Library { get; }

      public EditorLibraryFilter LastFilter { get; private set; } = EditorLibraryFilter.Any;

      /// <summary>
      /// Resets children to the base placeholder only when the library has not already expanded
      /// this path.
      /// </summary>
      public void ShowExpandMessage()
      {
        if (!Library.IsExpanded(Path))
          Reset();
      }

      /// <summary>
      /// Replaces the children with a "Searching" placeholder while a filtered expansion runs.
      /// </summary>
      public void ShowExpandMessage(EditorLibraryFilter b) => Reset(Localization.LocalizeString("Searching", 760));

      /// <summary>
      /// The filter is recorded before the work starts, so the context menu and child expansions
      /// see it even while the expansion is in progress. Tree items are created after the await,
      /// outside the lock.
      /// </summary>
      public async Task ExpandAsync(EditorLibraryFilter filter)
      {
        var lib = Library;
        var path = Path;

        LastFilter = filter;
        var (paths, entries) = await Task.Run(() =>
        {
          lock (_expandLock)
          {
            lib.Expand(path, filter);
            // The arrays are copied inside the lock, so a later Expand on the same path cannot
            // change what is turned into items.
            return (path.Paths.ToArray(), path.Entries.ToArray());
          }
        });

        var items = new List<BrowserTreeItem>();

        foreach (var item in paths)
          items.Add(new HelpTreePathItem(lib, item));
        foreach (var item in entries)
          items.Add(new HelpTreeEntryItem(lib, item));

        // Children are replaced only when the expansion returns something. An empty filtered
        // result shows "No matches found"; an empty unfiltered result leaves the current
        // placeholder.
        if (items.Any())
        {
          Children.Clear();
          Children.AddRange(items);
        }
        else if (filter != EditorLibraryFilter.Any)
        {
          Reset(Localization.LocalizeString("No matches found", 761));
        }
      }

      /// <summary>
      /// Clears the children and the remembered filter, so the next expansion starts from the
      /// parent's or the criteria's filter, and drops the library's expanded state for the path.
      /// </summary>
      public void Reduce()
      {
        Reset();
        LastFilter = EditorLibraryFilter.Any;
        Library.Reduce(Path);
      }
    }

    /// <summary>
    /// Root row for a whole library, bound to its first path; First throws if library.Paths is
    /// empty.
    /// </summary>
    private class HelpTreeLibraryItem : HelpTreePathItem
    {
      public HelpTreeLibraryItem(EditorLibrary library) : base(library, library.Paths.First())
      {
        Title = library.Name;
        if (ThemeRegistry.ActiveTheme.TryGetIcon(library, new EditorLibraryEntry(library, null), out var icon, IconStyle.Default, IconSize.Compact))
          Image = icon;
        Values = new object[] { Image, Title };
      }

      /// <summary>
      /// Lets the caller choose the row title, as RefreshPythonLibrariesAsync does to show
      /// "rhinoscriptsyntax".
      /// </summary>
      public HelpTreeLibraryItem(string title, EditorLibrary library) : base(library, library.Paths.First())
      {
        Title = title;
        if (ThemeRegistry.ActiveTheme.TryGetIcon(library, new EditorLibraryEntry(library, null), out var icon, IconStyle.Default, IconSize.Compact))
          Image = icon;
        Values = new object[] { Image, Title };
      }
    }

    private class HelpTreeEntryItem : LibraryScriptItem<EditorLibraryEntry>
    {
      public EditorLibrary Library { get; }

      public HelpTreeEntryItem(EditorLibrary library, EditorLibraryEntry entry) : base(entry)
      {
        Library = library;
        if (ThemeRegistry.ActiveTheme.TryGetIcon(library, entry, out var icon, IconStyle.Default, IconSize.Compact))
          Image = icon;
        Values = new object[] { Image, Title };
      }
    }

    /// <summary>
    /// Context menu with an open-help item, enabled only when the card has a help URL; path items
    /// also get a filter toggle.
    /// </summary>
    private sealed class HelpMenu : ContextMenu
    {
      private HelpMenu(HelpTray tray, BrowserTreeItem item, EditorLibraryCard? card)
      {
        _helpTray = tray;
        _treeItem = item;
        // The URI variant is chosen by the current appearance from ThemeRegistry.
        if (card?.HelpURL is UriSet helpLink && helpLink.HasUri)
        {
          var theme = ThemeRegistry.Appearance;
          _uri = helpLink.GetUri(theme);
        }

        var openHelpUrl = new ButtonMenuItem()
        {
          Text = s_openInBrowserMenuText,
          Enabled = false,
        };

        var valid = _uri is not null;
        if (valid)
        {
          openHelpUrl.Enabled = valid;
          openHelpUrl.ToolTip = valid ? _uri!.ToString() : null;
          openHelpUrl.Click += OnOpenUrl;
        }

        Items.Add(openHelpUrl);
      }

      /// <summary>
      /// The toggle is labelled from the item's last filter: a filtered item offers to disable it,
      /// an unfiltered one to enable it.
      /// </summary>
      public HelpMenu(HelpTray tray, HelpTreePathItem pathItem) : this(tray, pathItem, pathItem.Path.Card)
      {
        var hasFilter = pathItem.LastFilter != EditorLibraryFilter.Any;
        var toggleSearchFilter = new ButtonMenuItem()
        {
          Text = hasFilter ? s_disableSearchFilterTooltip : s_enableSearchFilterTooltip,
          ToolTip = hasFilter ? s_disableChildSearchFilterTooltip : s_enableChildSearchFilterTooltip,
        };
        toggleSearchFilter.Click += OnToggleSearchFilter;
        // Inserted at index 0 so that it sits above the open-help item added by the private
        // constructor.
        Items.Insert(0, toggleSearchFilter);
      }

      public HelpMenu(HelpTray tray, HelpTreeEntryItem entryItem) : this(tray, entryItem, entryItem.Code.Card)
      {
      }

      private void OnToggleSearchFilter(object? sender, EventArgs e)
      {
        _helpTray.FilterToggledAsync(_treeItem);
      }

      /// <summary>
      /// A failure to open the URL is logged instead of escaping the click handler.
      /// </summary>
      private void OnOpenUrl(object? sender, EventArgs e)
      {
        try
        {
          RCE.OpenUrl(_uri!.ToString());
        }
        catch (Exception ex)
        {
          RhinoCode.Logger.Error($"Error opening url: {_uri} | {ex}");
        }
      }

      private readonly HelpTray _helpTray;
      private readonly BrowserTreeItem _treeItem;
      private readonly Uri? _uri;
    }

    /// <summary>
    /// Python 2 libraries are added first, then each platform's libraries. The tree is disabled and
    /// _refreshing is set while the rebuild runs, so input and re-entrant refreshes cannot act on a
    /// half-built tree. A platform that throws is logged and skipped without stopping the others.
    /// </summary>
    protected override async Task<Result> RefreshAsync()
    {
      if (_refreshing)
        return Result.Ok;

      m_treeControl.Enabled = false;
      _refreshing = true;

      BeginRefresh();
      _root.Children.Clear();

      await RefreshPythonLibrariesAsync();

      // make root items
      foreach (var platform in RhinoCode.Platforms)
      {
        try
        {
          // Libraries are enumerated and copied on the thread pool; the rows are created back on
          // the calling context.
          var libs = await Task.Run(() => platform.EditorLibraries.ToArray());
          foreach (var lib in libs)
          {
            if (lib.IsLegacy && !HasLegacyLibraries)
              continue;
            _root.Children.Add(new HelpTreeLibraryItem(lib));
          }
        }
        catch (Exception ex)
        {
          RhinoCode.Logger.Error($"Error creating platform {platform.Id} help | {ex}");
        }
      }

      // Assigning the data store again makes the tree pick up the rebuilt children.
      m_treeControl.DataStore = _root;
      EndRefresh();

      _refreshing = false;

      m_treeControl.Enabled = true;
      return Result.Ok;
    }

    /// <summary>
    /// A path item is expanded here with its inherited filter before the base expansion runs. The
    /// filter is the parent path item's last filter, even Any; an item without a path-item parent
    /// uses the current criteria. Without valid criteria it is not expanded here.
    /// </summary>
    protected override async Task<Result> ExpandItemAsync(ITreeGridItem treeitem, ILibraryFilter filter)
    {
      if (treeitem is HelpTreePathItem hpi)
      {
        if (TryGetFilter(hpi, true, out var f))
          await ExpandItemAsync(hpi, f);
      }
      return await base.ExpandItemAsync(treeitem, filter);
    }

    /// <summary>
    /// Unfiltered expansion; the placeholder is shown only when the path is not expanded yet.
    /// </summary>
    private Task<Result> ExpandItemAsync(HelpTreePathItem pathItem)
    {
      pathItem.ShowExpandMessage();
      return ExpandPathItemAsync(pathItem, EditorLibraryFilter.Any);
    }

    private Task<Result> ExpandItemAsync(HelpTreePathItem pathItem, EditorLibraryFilter filter)
    {
      pathItem.ShowExpandMessage(filter);
      return ExpandPathItemAsync(pathItem, filter);
    }

    /// <summary>
    /// BeginRefresh and EndRefresh bracket the awaited expansion; the result is Ok once it
    /// completes.
    /// </summary>
    private async Task<Result> ExpandPathItemAsync(HelpTreePathItem pathItem, EditorLibraryFilter filter)
    {
      BeginRefresh();
      await pathItem.ExpandAsync(filter);
      EndRefresh();

      return Result.Ok;
    }

    /// <summary>
    /// The base path expansion hooks do nothing here because HelpTreePathItem rows are expanded in
    /// ExpandItemAsync above.
    /// </summary>
    protected override Task<Result> ExpandPathItemAsync(LibraryPathItem item)
    {
      return Task.FromResult(Result.Ok);
    }

    protected override Task<Result> ExpandPathItemAsync(LibraryPathItem item, ILibraryFilter? filter)
    {
      return Task.FromResult(Result.Ok);
    }

    /// <summary>
    /// The library's state for the path is reduced before the base collapse runs.
    /// </summary>
    protected override Task<Result> ReduceItemAsync(ITreeGridItem treeitem)
    {
      if (treeitem is HelpTreePathItem hpi)
        hpi.Reduce();
      return base.ReduceItemAsync(treeitem);
    }

    /// <summary>
    /// Always returns true: it reports the criteria's filter when the search text forms valid
    /// criteria, and Any otherwise.
    /// </summary>
    protected override bool TryGetLibraryFilter(out ILibraryFilter? filter)
    {
      if (TryGetCriteria(out var c))
        filter = c.ToEditorLibraryFilter();
      else
        filter = EditorLibraryFilter.Any;
      return true;
    }

    protected override void OnItemContextMenu(BrowserTreeItem item)
    {
      base.OnItemContextMenu(item);
      if (item is HelpTreePathItem pi)
        new HelpMenu(this, pi).Show();
      else if (item is HelpTreeEntryItem ei)
        new HelpMenu(this, ei).Show();
    }

    /// <summary>
    /// Expands only the root library rows that are currently open again, one after another, and
    /// reloads each expansion that succeeds.
    /// </summary>
    private async Task Search()
    {
      // The query is lazy and is evaluated by the foreach.
      var searchItems = _root.Children.OfType<HelpTreePathItem>().Where(pi => pi.Expanded);
      if (TryGetLibraryFilter(out var iFilter))
      {
        var filter = (EditorLibraryFilter)iFilter!;
        foreach (var pathItem in searchItems)
        {
          if ((await ExpandItemAsync(pathItem, filter)).Success)
            m_treeControl.ReloadItem(pathItem);
        }
      }
      else
      {
        foreach (var pathItem in searchItems)
        {
          if ((await ExpandItemAsync(pathItem)).Success)
            m_treeControl.ReloadItem(pathItem);
        }
      }
    }

    private async Task RefreshPythonLibrariesAsync()
    {
      // If Python 2 is not loaded yet, the tray waits for languages to load; if it is loaded but
      // not ready, it waits for its status to change. Both handlers refresh once it is ready.
      var python2 = RhinoCode.Languages.QueryLatest(LanguageSpec.Python2);
      if (python2 is not null)
      {
        if (python2.Status.IsReady)
        {
          try
          {
            // Each lookup runs on the thread pool. A null result only omits that row; an exception
            // skips the remaining Python 2 rows and is logged.
            var editorLib = await Task.Run(() => python2.Support.GetLibrary());
            if (editorLib is not null)
            {
              _root.Children.Add(new HelpTreeLibraryItem(editorLib));
            }

            var rhinoscriptLib = await Task.Run(() => python2.Support.GetLibrary("rhinoscript"));
            if (rhinoscriptLib is not null)
            {
              _root.Children.Add(new HelpTreeLibraryItem("rhinoscriptsyntax", rhinoscriptLib));
            }

            var scriptContextLib = await Task.Run(() => python2.Support.GetLibrary("scriptcontext"));
            if (scriptContextLib is not null)
            {
              _root.Children.Add(new HelpTreeLibraryItem(scriptContextLib));
            }

            var rhinoCompatLib = await Task.Run(() => python2.Support.GetLibrary("rhinocompat"));
            if (rhinoCompatLib is not null)
            {
              _root.Children.Add(new HelpTreeLibraryItem(rhinoCompatLib));
            }
          }
          catch (Exception ex)
          {
            RhinoCode.Logger.Error($"Error creating python 2 help | {ex}");
          }
        }
        else
        {
          python2.Status.StatusChanged += OnPython2StatusChanged;
        }
      }
      else
      {
        RhinoCode.Languages.AwaitingLoaded += OnAwaitingLanguageLoaded;
      }
    }

    /// <summary>
    /// Toggles the filter: a filtered item goes back to Any. An unfiltered item takes its parent's
    /// filter, or the current criteria when that is Any or there is no path parent; with no valid
    /// criteria it stays Any.
    /// </summary>
    private async Task FilterToggledAsync(BrowserTreeItem item)
    {
      if (item is HelpTreePathItem pitem)
      {
        if (pitem.LastFilter != EditorLibraryFilter.Any || !TryGetFilter(pitem, false, out var filter))
        {
          filter = EditorLibraryFilter.Any;
        }

        if ((await ExpandItemAsync(pitem, filter)).Success)
          m_treeControl.ReloadItem(pitem);
      }
    }

    /// <summary>
    /// Only flags invalid search text; publishing is left to OnSearchTermChanged.
    /// </summary>
    private void OnSearchTermChangedVerify(object? sender, EventArgs e)
    {
      _searchBox.ShowError(!TryGetCriteria(out _));
    }

    /// <summary>
    /// Invalid text publishes nothing, so the last valid criteria stay active; exceptions from
    /// subscribers are logged.
    /// </summary>
    private void OnSearchTermChanged(object? sender, EventArgs e)
    {
      try
      {
        if (TryGetCriteria(out var criteria))
          SearchCriteriaChanged?.Invoke(criteria);
      }
      catch (Exception ex)
      {
        RhinoCode.Logger.Error($"Error updating help search criteria | {ex}");
      }
    }

    /// <summary>
    /// Sets the library tray input box search text
    /// </summary>
    private void SetInputBoxContents(HelpTrayCriteria criteria)
    {
      // The handler is unhooked and text changes are blocked while the text is set, so text
      // arriving from the state is not published back as a new change.
      _searchBox.TextChanged -= OnSearchTermChanged;
      _searchBox.AllowTextChanged = false;

      _searchBox.ShowError(false);
      _searchBox.Text = criteria.SearchTerm;

      _searchBox.AllowTextChanged = true;
      _searchBox.TextChanged += OnSearchTermChanged;
    }

    /// <summary>
    /// Update the cached options
    /// </summary>
    private void SetCriteriaOptions(HelpTrayCriteria criteria)
    {
      // Only the options part of the criteria is cached; if TryWithNoSearch fails, the previous
      // options stay.
      if (criteria.TryWithNoSearch(out var noSearch))
        _criteriaOptions = noSearch;
    }

    /// <summary>
    /// Tries to retrieve a filter on the given item
    /// </summary>
    /// <param name="path">Item to search for a filter on</param>
    /// <param name="useParentAnyFilter">If <c>false</c>, when the parent tree path item filter is Any then the current criteria filter is assigned instead, or <c>false</c> is returned if there are no valid criteria</param>
    /// <param name="filter">Returned filter</param>
    /// <returns>
    /// <c>true</c> is returned if there is a filter otherwise <c>false</c>
    /// </returns>
    private bool TryGetFilter(HelpTreePathItem path, bool useParentAnyFilter, out EditorLibraryFilter? filter)
    {
      filter = null;
      if (path.Parent is HelpTreePathItem pitem)
      {
        filter = pitem.LastFilter;
        // With useParentAnyFilter true, a parent's Any is returned as a real filter, so children
        // of an unfiltered row expand unfiltered.
        if (!useParentAnyFilter && EditorLibraryFilter.Any == filter)
        {
          if (TryGetCriteria(out var c))
          {
            filter = c.ToEditorLibraryFilter();
            return true;
          }
          return false;
        }
        return true;
      }
      else if (TryGetCriteria(out var cr))
      {
        filter = cr.ToEditorLibraryFilter();
        return true;
      }

      return false;
    }

    /// <summary>
    /// Tries to get the current help tray criteria
    /// </summary>
    /// <remarks>
    /// Criteria is built from the contents of the search input box and the currently cached criteria options
    /// </remarks>
    private bool TryGetCriteria(out HelpTrayCriteria criteria)
    {
      // Fails when TryWithSearch rejects the box text; callers then fall back to Any or skip the
      // expansion.
      return _criteriaOptions.TryWithSearch(_searchBox.Text, out criteria);
    }

    /// <summary>
    /// Fire-and-forget wrapper with the Action&lt;BrowserTreeItem&gt; shape used by the row action.
    /// </summary>
    private void FilterToggled(BrowserTreeItem item)
    {
      _ = FilterToggledAsync(item);
    }

    private void OnAwaitingLanguageLoaded(ILanguage awaiting)
    {
      // The handler leaves AwaitingLoaded only once Python 2 is ready; until then it also waits on
      // the language's status changes. The refresh is posted to the UI thread.
      if (LanguageSpec.Python2.Matches(awaiting.Id))
      {
        var language = awaiting;
        if (language.Status.IsReady)
        {
          RhinoCode.Languages.AwaitingLoaded -= OnAwaitingLanguageLoaded;
          Application.Instance.AsyncInvoke(async () => await RefreshAsync());
        }
        else
        {
          language.Status.StatusChanged += OnPython2StatusChanged;
        }
      }
    }

    /// <summary>
    /// Unsubscribes before refreshing, so one ready transition causes one refresh.
    /// </summary>
    private void OnPython2StatusChanged(ILanguage python2, ProgressChangedEventArgs args)
    {
      if (python2.Status.IsReady)
      {
        python2.Status.StatusChanged -= OnPython2StatusChanged;
        Application.Instance.AsyncInvoke(async () => await RefreshAsync());
      }
    }

    private void OnPlatformRegistered(IPlatform item)
    {
      // Does nothing before the tray has been shown.
      if (m_hasBeenShown)
        _ = RefreshAsync();
    }

    /// <summary>
    /// The new ItemTheme picks up the active theme. Rebuilding the tree fetches row icons from the
    /// theme again, because items look up their icons in their constructors.
    /// </summary>
    public override void UpdateStyle(RCE rce)
    {
      base.UpdateStyle(rce);
      _dataCell.ItemTheme = new ItemTheme();

      _searchTextTray.UpdateTheme();
      MatchTrayColors();
      if (m_hasBeenShown)
      {
        if (!_refreshing)
          _ = RefreshAsync();
      }
    }

    public override BrowsersTray TrayType => BrowsersTray.Help;

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      MatchTrayColors();
    }

    private void MatchTrayColors()
    {
      // The right tray background follows the search box's enabled state so the two look like one
      // field.
      var enabled = _searchBox.Enabled;
      var theme = ThemeRegistry.ActiveTheme;
      _searchTextTray.RightTray.BackgroundColor = enabled ? theme.ActiveEntryFieldColor : theme.EntryFieldColor;
    }

    /// <summary>
    /// Detaches from the search box and the platform registry.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        _searchBox.TextChangedNoDelay -= OnSearchTermChangedVerify;
        _searchBox.TextChanged -= OnSearchTermChanged;

        RhinoCode.Platforms.Registered -= OnPlatformRegistered;
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Raised with the full criteria whenever the search text or the options change and form valid
    /// criteria.
    /// </summary>
    public event HelpTrayTermChangedHandler? SearchCriteriaChanged;
  }
}
