/*
 * Shows a browsable tree of stored test groups and test cases, runs them, and paints each row with
 * a result icon, a duration and a run button that appears on hover. The tray builds a tests
 * library for a directory and expands each tree node by traversing that library's shelf for the
 * node's group. Each child item gets the last result stored for it. Running a test first stores an
 * empty result, then awaits the run, then records the outcome in the library. After that it walks
 * the loaded tree to update the matching case row and every enclosing group row. Clicks on a row's
 * run button go from the drawable through the cell's action to the tray, which dispatches the run
 * commands.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Commands;
using RhinoCodeEditor.Extensions;
using RhinoCodeEditor.Layouts;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Panels.Browsers
{
  /// <summary>
  /// The change-directory and open-item commands are test-specific, while add, rename and remove
  /// reuse the template commands.
  /// </summary>
  sealed class TestsTray : BaseExplorerTray<
    TestsChangeDirectoryCommand,
    TestsOpenItemCommand,
    TemplatesAddItemCommand,
    TemplatesRenameItemCommand,
    TemplatesRemoveItemCommand>
  {
    /// <summary>
    /// Both run commands are looked up once here; row clicks dispatch through them rather than
    /// running tests directly.
    /// </summary>
    private readonly RunTestCasesCommand _runTestCasesCommand;
    private readonly RunTestCaseCommand _runTestCaseCommand;
    private readonly TestsClearResultsCommand _clearTestResultsCommand;

    /// <summary>
    /// True only while RunTestCases or RunTestCase is between its BeginRefresh and its finally
    /// block; EndRefresh reads it.
    /// </summary>
    private bool _isRunningTests;

    public override BrowsersTray TrayType => BrowsersTray.Tests;

    /// <summary>
    /// False when there is no library or when it is not a StoredTestsLibrary.
    /// </summary>
    public bool HasResults => (m_library as StoredTestsLibrary)?.HasResults == true;

    public override StateScope StateScope { get; protected set; } =
      StateScope.CurrentStateChange |
      StateScope.TestsDirectoryChanged |
      StateScope.LanguageSpecChanged |
      StateScope.TestResultsReset;

    /// <summary>
    /// The directory-change command is passed only when allowDirChange is set; otherwise the base
    /// gets null.
    /// </summary>
    public TestsTray(RCE rce, bool allowDirChange) : base(
      rce, LOC.STR("Tests"),
      rce.ActiveCommands.Find<TestsOpenItemCommand>(),
      rce.ActiveCommands.Find<TemplatesAddItemCommand>(),
      rce.ActiveCommands.Find<TemplatesRenameItemCommand>(),
      rce.ActiveCommands.Find<TemplatesRemoveItemCommand>(),
      allowDirChange ? rce.ActiveCommands.Find<TestsChangeDirectoryCommand>() : null)
    {
      StateScope |= StateScope.TestsDirectoryChanged;

      _runTestCasesCommand = rce.ActiveCommands.Find<RunTestCasesCommand>();
      _runTestCaseCommand = rce.ActiveCommands.Find<RunTestCaseCommand>();
      _clearTestResultsCommand = rce.ActiveCommands.Find<TestsClearResultsCommand>();

      // Both buttons are inserted at index 0, clear first and then run, so run ends up first and
      // clear second, ahead of the existing buttons.
      m_fullTray.InsertSeparatorToTray();
      m_fullTray.InsertToTray(0, _clearTestResultsCommand.CreateButton(true));
      m_fullTray.InsertToTray(0, _runTestCasesCommand.CreateButton(true));

      // The read-only tray gets the same run and clear buttons, so tests can be run and results
      // cleared there too.
      m_readOnlyTray.InsertSeparatorToTray();
      m_readOnlyTray.InsertToTray(0, _clearTestResultsCommand.CreateButton(true));
      m_readOnlyTray.InsertToTray(0, _runTestCasesCommand.CreateButton(true));
      
      m_eventFilter = LibraryEventFilter.AnyItem;
    }

    /// <summary>
    /// Starts from the library's first root path; First() throws when the library reports no paths,
    /// and the cast assumes a library is loaded.
    /// </summary>
    public Task<StoredTestCase[]> GetTestCasesAsync()
    {
      var treeLibrary = (StoredTestsLibrary)m_library;
      return GetTestCasesAsync(treeLibrary.GetPaths().First());
    }

    /// <summary>
    /// Returns an empty array when no library is loaded; otherwise it collects every case under the
    /// given group, recursively.
    /// </summary>
    public async Task<StoredTestCase[]> GetTestCasesAsync(StoredTestGroup path)
    {
      if (HasLibrary)
      {
        var library = (StoredTestsLibrary)m_library;
        return await GetTestCases(library, path);
      }

      return Array.Empty<StoredTestCase>();
    }

    /// <summary>
    /// Cases run one after another, not in parallel; each row is updated as soon as its own run
    /// finishes.
    /// </summary>
    public async Task RunTestCases(IEnumerable<StoredTestCase> testCases)
    {
      _isRunningTests = true;
      BeginRefresh();
      
      try
      {
        foreach (var testCase in testCases)
        {
          // Resetting to Empty first makes the row drop its old pass or fail icon and duration
          // while the test runs.
          SetResults(testCase, TestResult.Empty);
          var result = await testCase.TryRunTestAsync();

          SetResults(testCase, result);
        }
      }
      finally
      {
        // The flag has to be cleared before EndRefresh; otherwise the override would just start
        // another refresh instead of finishing this one.
        _isRunningTests = false;
        EndRefresh();
      }
    }

    public async Task RunTestCase(StoredTestCase testCase)
    {
      _isRunningTests = true;
      BeginRefresh();

      try
      {
        SetResults(testCase, TestResult.Empty);
        var result = await testCase.TryRunTestAsync();

        SetResults(testCase, result);
      }
      finally
      {
        _isRunningTests = false;
        EndRefresh();
      }
    }
  
    /// <summary>
    /// The result is written to the library first because group rows read their aggregate results
    /// back from the library during the tree walk.
    /// </summary>
    public void SetResults(StoredTestCase testCase, TestResult result)
    {
      var testsLibrary = (StoredTestsLibrary)m_library;
      testsLibrary.SetResults(testCase, result);

      // Only items already loaded under the root are searched; unexpanded groups pick up the
      // stored result when they are next expanded.
      SetResultsFromTestCase(m_root.Children.OfType<BrowserTreeItem>(), testsLibrary, testCase, result);
    }

    /// <summary>
    /// Clears stored results and then rebuilds the tree, so re-expanded items find no last results
    /// and show the plain test icon.
    /// </summary>
    public Task ClearResultsAsync()
    {
      ((StoredTestsLibrary)m_library).ClearResults();
      return RefreshAsync();
    }
    
    /// <summary>
    /// Each row's run button invokes the private RunTestCase(BrowserTreeItem) handler below.
    /// </summary>
    protected override LibraryCell CreateCell() => new ItemCell(RunTestCase);

    protected override ILibrary CreateLibrary(IStorageSite site,
      Uri directory, LanguageSpec languageSpec) =>
      new StoredTestsLibrary(site, directory, languageSpec);

    /// <summary>
    /// Returns false with a null filter when no criteria are set or the criteria are Any.
    /// </summary>
    protected override bool TryGetLibraryFilter(out ILibraryFilter filter)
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
    /// During a run, ending a refresh immediately begins another one, so only the refresh ended
    /// after the flag is cleared reaches the base.
    /// </summary>
    protected override void EndRefresh()
    {
      if (_isRunningTests)
      {
        BeginRefresh();
        return;
      }

      base.EndRefresh();
    }

    /// <summary>
    /// Failures from the cast or from traversal are logged and returned as a failed Result instead
    /// of being thrown.
    /// </summary>
    protected override Task<Result> ExpandPathItemAsync(LibraryPathItem item)
    {
      try
      {
        var library = (StoredTestsLibrary)m_library;

        var path = (StoredTestGroup)item.Path;
        var shelf = library.Traverse(path);

        return ExpandShelfAsync(item, shelf);
      }
      catch (Exception ex)
      {
        RhinoCode.Logger.Error($"Error refreshing library item: {item} | {ex}");
        return Task.FromResult(Result.Fail(ex.Message, ex));
      }
    }

    /// <summary>
    /// Same as the unfiltered overload, except the shelf traversal is restricted by the given
    /// filter.
    /// </summary>
    protected override Task<Result> ExpandPathItemAsync(LibraryPathItem item,
      ILibraryFilter filter)
    {
      try
      {
        var library = (StoredTestsLibrary)m_library;

        var path = (StoredTestGroup)item.Path;
        var shelf = library.Traverse(path, filter);

        return ExpandShelfAsync(item, shelf);
      }
      catch (Exception ex)
      {
        RhinoCode.Logger.Error($"Error refreshing library item: {item} | {ex}");
        return Task.FromResult(Result.Fail(ex.Message, ex));
      }
    }

    /// <summary>
    /// Replaces all children of the item: group rows are added before case rows, and each gets its
    /// last stored result if there is one. The task is already completed when it is returned.
    /// </summary>
    private Task<Result> ExpandShelfAsync(LibraryPathItem item,
      LibraryShelf<StoredTestGroup, StoredTestCase> shelf)
    {
      item.Children.Clear();

      var library = (StoredTestsLibrary)m_library;
      foreach (var childPath in FilterPaths(shelf.Paths))
      {
        var child = new TestGroupOrFixtureItem(childPath);
        if (library.TryGetLastResults(childPath, out TestResult results))
          child.Result = results;
        
        item.Children.Add(child);
      }

      foreach (var childCode in FilterCodes(shelf.Codes))
      {
        var child = new TestCaseItem(childCode);
        if (library.TryGetLastResults(childCode, out TestResult results))
          child.Result = results;
        
        item.Children.Add(child);
      }

      return Task.FromResult(Result.Ok);
    }

    /// <summary>
    /// In embedded mode only the base update runs.
    /// </summary>
    public override void UpdateState(RCE rce)
    {
      base.UpdateState(rce);

      if (rce.LaunchOptions.Embedded)
        return;

      // A directory change takes precedence: if a change also resets results, the tray only
      // re-explores. The reset case starts ClearResultsAsync without awaiting it.
      if (rce.ActiveState.CurrentChange.TestsDirectoryChanged)
        ExploreAsync(rce, rce.ActiveState.TestsDirectory);
      else if (rce.ActiveState.CurrentChange.TestResultsReset)
        _ = ClearResultsAsync();
    }

    public override void UpdateStyle(RCE rce)
    {
      base.UpdateStyle(rce);
      // The run commands' IDs serve as the icon IDs for the group and case run buttons, so the
      // theme is rebuilt on every style update.
      m_dataCell.ItemTheme = new ItemTheme(_runTestCasesCommand.ID, _runTestCaseCommand.ID);
    }

    /// <summary>
    /// Runs as an async void click handler. A failure while collecting cases is logged here instead
    /// of reaching the UI event loop.
    /// </summary>
    private async void RunTestCase(BrowserTreeItem item)
    {
      try
      {
        switch (item)
        {
          case TestGroupOrFixtureItem groupItem: // the whole group has to run when clicking on a group item
          {
            var testCases = await GetTestCasesAsync(groupItem.Path);
            _runTestCasesCommand.Execute(new TestCasesCommandArgs(testCases));
            break;
          }
          case TestCaseItem caseItem: // just one case has to run when clicking on a case item
            _runTestCaseCommand.Execute(new TestCaseCommandArgs(caseItem.Code));
            break;
          default:
            return;
        }
      }
      catch (Exception ex)
      {
        RhinoCode.Logger.Error($"Error collecting test cases to run | {ex}");
      }
    }

    /// <summary>
    /// Recurses through subgroups and unions the results in a HashSet, so a case reachable by more
    /// than one path is run once. For example, group A with cases c1 and c2 and subgroup B with c2
    /// and c3 yields {c1, c2, c3}. The set does not keep shelf order.
    /// </summary>
    private async Task<StoredTestCase[]> GetTestCases(StoredTestsLibrary library, StoredTestGroup path)
    {
      var shelf = library.Traverse(path);
      var testCases = new HashSet<StoredTestCase>(shelf.Codes);
      foreach (var child in shelf.Paths)
        testCases.UnionWith(await GetTestCases(library, child));
      return testCases.ToArray();
    }

    /// <summary>
    /// Searches depth-first and returns true at the first matching case, which stops the whole
    /// search. Every group it passes without finding a match refreshes its own result from the
    /// library on the way back.
    /// </summary>
    private bool SetResultsFromTestCase(IEnumerable<BrowserTreeItem> items,
      StoredTestsLibrary testsLibrary, StoredTestCase testCase, TestResult result)
    {
      foreach (var item in items)
      {
        switch (item)
        {
          case TestCaseItem caseItem when
            caseItem.Code.Equals(testCase):
            caseItem.Result = result;
            // After the case row changes, every enclosing group row is refreshed from the library,
            // up to the first parent that is not a group item.
            if (caseItem.Parent is TestGroupOrFixtureItem parentGroupItem)
              UpdateGroupResult(parentGroupItem, testsLibrary);
          
            return true;

          case TestGroupOrFixtureItem groupItem:
            if (SetResultsFromTestCase(groupItem.Children.OfType<BrowserTreeItem>(), testsLibrary, testCase, result))
              return true;

            // A group whose subtree does not contain the case still refreshes its result, so other
            // groups stay in step with the library.
            groupItem.Result = GetGroupResult(testsLibrary, groupItem);
            break;
        }
      }

      return false;
    }

    /// <summary>
    /// Shown as tooltips while the pointer is over a group's or a case's run button.
    /// </summary>
    private static readonly string
      s_runTestGroupTooltip = LOC.STR("Run Test Cases"),
      s_runTestTooltip = LOC.STR("Run Test");

    private static void UpdateGroupResult(TestGroupOrFixtureItem testGroupItem, StoredTestsLibrary testsLibrary)
    {
      testGroupItem.Result = GetGroupResult(testsLibrary, testGroupItem);

      if (testGroupItem.Parent is TestGroupOrFixtureItem parentItem)
        UpdateGroupResult(parentItem, testsLibrary);
    }

    /// <summary>
    /// Returns Empty when the item's path is not a StoredTestGroup or when the library has no
    /// result stored for it.
    /// </summary>
    private static TestResult GetGroupResult(StoredTestsLibrary testsLibrary, TestGroupOrFixtureItem testGroupItem)
    {
      if (testGroupItem.Path is StoredTestGroup testGroup &&
          testsLibrary.TryGetLastResults(testGroup, out TestResult result))
      {
        return result;
      }

      return TestResult.Empty;
    }
    
    private enum ResultItemState
    {
      Waiting = 0,
      Running = 1,
      Passed = 2,
      Errored = 3
    }

    /// <summary>
    /// Lets the drawable bind to Result the same way for both group rows and case rows.
    /// </summary>
    private interface IResultItem : INotifyPropertyChanged
    {
      TestResult Result { get; set; }
    }
    
    /// <summary>
    /// The Result setter raises PropertyChanged on every assignment, even an equal one, and the
    /// drawable's binding repaints on each change.
    /// </summary>
    private sealed class TestGroupOrFixtureItem
      : LibraryPathItem<StoredTestGroup>, IResultItem, INotifyPropertyChanged
    {
      public TestResult Result
      {
        get => _result;
        set
        {
          _result = value;
          OnPropertyChanged();
        }
      }
      private TestResult _result = TestResult.Empty;

      public TestGroupOrFixtureItem(StoredTestGroup path)
        : base(path, false) { }

      public event PropertyChangedEventHandler PropertyChanged;
      private void OnPropertyChanged([CallerMemberName] string memberName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }

    private sealed class TestCaseItem
      : LibraryScriptItem<StoredTestCase>, IResultItem, INotifyPropertyChanged
    {
      public TestResult Result
      {
        get => _result;
        set
        {
          _result = value;
          OnPropertyChanged();
        }
      }
      private TestResult _result = TestResult.Empty;

      public TestCaseItem(StoredTestCase code)
        : base(code)
      {
        // If the theme has no test icon, the image from the base constructor is kept; Values is
        // then set from whichever image and title are present.
        if (ThemeRegistry.ActiveTheme.TryGetIcon("controls.tests.test", out var icon, IconStyle.Default, IconSize.Compact))
          Image = icon;
        
        Values = new object[] { Image, Title };
      }
      
      public event PropertyChangedEventHandler PropertyChanged;
      private void OnPropertyChanged([CallerMemberName] string memberName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }

    /// <summary>
    /// Icons are resolved once from the active theme when this object is built. Any icon the theme
    /// lacks stays null, and DrawItem then skips drawing an image.
    /// </summary>
    private sealed class ItemTheme : LibraryItemTheme
    {
      public readonly IconSet RunTestGroupIcon;
      public readonly IconSet RunTestIcon;
      public readonly Icon TestIcon;
      public readonly Icon PassedTestIcon;
      public readonly Icon FailedTestIcon;
      /// <summary>
      /// Only a default; the constructor replaces it with the active theme's text color.
      /// </summary>
      public readonly Color DurationTextColor = Colors.Black;

      public ItemTheme(string runGroupIconId, string runIconId)
      {
        var theme = ThemeRegistry.ActiveTheme;

        RunTestGroupIcon = new IconSet(runGroupIconId, IconSize.Compact);
        RunTestGroupIcon.UpdateTheme();

        RunTestIcon = new IconSet(runIconId, IconSize.Compact);
        RunTestIcon.UpdateTheme();

        if (theme.TryGetIcon("controls.tests.test", out var testIcon, IconStyle.Default, IconSize.Compact))
          TestIcon = testIcon;
        
        if (theme.TryGetIcon("controls.tests.testPassed", out var passedIcon, IconStyle.Default, IconSize.Compact))
          PassedTestIcon = passedIcon;
        
        if (theme.TryGetIcon("controls.tests.testFailed", out var failedIcon, IconStyle.Default, IconSize.Compact))
          FailedTestIcon = failedIcon;

        DurationTextColor = theme.TextColor;
      }
    }

    private sealed class ItemDrawable : LibraryItemDrawable<BrowserTreeItem, ItemTheme>
    {
      private DualBinding<TestResult> _itemHasResultBinding;

      private readonly Action<BrowserTreeItem> _action;
      private bool _itemHover;
      private bool _runButtonHover;
      private RectangleF _runButtonRect = RectangleF.Empty;

      public ItemDrawable(Action<BrowserTreeItem> action) =>
        _action = action;
      
      /// <summary>
      /// Drawables are reused for different rows, so the old binding is removed before a new one is
      /// made. The run-button rect and hover flag are reset because they belong to the previous
      /// row's layout.
      /// </summary>
      protected override void OnItemSet()
      {
        _itemHasResultBinding?.Unbind();
        if (m_item is IResultItem resultItem)
        {
          this._itemHasResultBinding = BindableExtensions.Bind<TestResult>(this, Binding.Delegate<ItemDrawable, TestResult>(null, (d, _) => d.Invalidate()), Binding.Property(resultItem, i => i.Result), DualBindingMode.OneWay);
        }
      
        _runButtonRect = RectangleF.Empty;
        _runButtonHover = false;
        base.OnItemSet();
      }

      protected override void OnMouseMove(MouseEventArgs e)
      {
        base.OnMouseMove(e);
        _itemHover = true;
        // The rect is the one from the last hovered paint and stays empty until the button has
        // been drawn.
        _runButtonHover = _runButtonRect.Contains(e.Location);
        Invalidate();
      }

      protected override void OnMouseLeave(MouseEventArgs e)
      {
        base.OnMouseLeave(e);
        _itemHover = false;
        _runButtonHover = false;
        ToolTip = null;
        Invalidate();
      }

      protected override void OnMouseDown(MouseEventArgs e)
      {
        base.OnMouseDown(e);
        // Marking the press handled over the run button keeps it from being processed further as
        // an ordinary row press.
        if (_runButtonHover)
          e.Handled = true;
      }

      protected override void OnMouseUp(MouseEventArgs e)
      {
        base.OnMouseUp(e);
        // The action fires on release only if the pointer is still over the button.
        if (_runButtonHover)
          _action(Item);
      }

      protected override void OnPaint(PaintEventArgs e)
      {
        var maxSize = Size;
        if (Item is TestGroupOrFixtureItem
        {
          Path: { } testGroup
        } testGroupItem)
        {
          // On the run button the tooltip is the run label. Elsewhere it is the description, plus
          // exception text when the result holds one.
          ToolTip = _runButtonHover ? s_runTestGroupTooltip : GetDescription(testGroupItem.Result, string.Empty);
          DrawTestGroup(e, maxSize, testGroupItem.Result, testGroup.Title);
        }
        else if (Item is TestCaseItem
        {
          Code: { } testCase
        } testCaseItem)
        {
          ToolTip = _runButtonHover ? s_runTestTooltip : GetDescription(testCaseItem.Result, testCase.Description);
          DrawTestCase(e, maxSize, testCaseItem.Result, testCase.Title);
        }
        else
        {
          ToolTip = string.Empty;
          DrawItem(e, maxSize);
        }
      }

      /// <summary>
      /// If the run icon cannot be resolved for this style, the row is drawn without a run button
      /// and without a duration.
      /// </summary>
      private void DrawTestGroup(PaintEventArgs e, Size maxSize, TestResult result, string title)
      {
        var iStyle = IconStyle.Default;
        if (_runButtonHover)
          iStyle |= IconStyle.Hover;

        if (m_theme.RunTestGroupIcon.TryGetIcon(iStyle, out var rIcon))
          DrawTestItem(e, maxSize, GetResultIcon(result), title, rIcon, result);
        else
          DrawItem(e, maxSize, GetResultIcon(result), title);
      }

      private void DrawTestCase(PaintEventArgs e, Size maxSize, TestResult result, string title)
      {
        var iStyle = IconStyle.Default;
        if (_runButtonHover)
          iStyle |= IconStyle.Hover;

        if (m_theme.RunTestIcon.TryGetIcon(iStyle, out var rIcon))
          DrawTestItem(e, maxSize, GetResultIcon(result), title, rIcon, result);
        else
          DrawItem(e, maxSize, GetResultIcon(result), title);
      }

      /// <summary>
      /// The run button is drawn only while the pointer is over the row, and its space is taken
      /// from the title area. For example, width 200, icon width 16 and padding 4 give runX 180 and
      /// a 176-wide text area.
      /// </summary>
      private void DrawTestItem(PaintEventArgs e, Size maxSize,
        Image icon, string title, Image runIcon, TestResult result)
      {
        if (_itemHover)
        {
          var g = e.Graphics;

          // Both sizes are integers, so the halving truncates before Convert runs.
          var runY = Convert.ToInt32((maxSize.Height - runIcon.Size.Height) / 2);
          var runX = maxSize.Width - runIcon.Size.Width - Theme.LayoutPadding;

          maxSize = new Size(runX - Theme.LayoutPadding, maxSize.Height);
          DrawItem(e, maxSize, icon, title, result.Duration);

          _runButtonRect = new RectangleF(runX, runY, runIcon.Size.Width, runIcon.Size.Height);
          g.DrawImage(runIcon, _runButtonRect);
        }
        else
          DrawItem(e, maxSize, icon, title, result.Duration);
      }

      /// <summary>
      /// Lays out spacing, image, spacing, title, spacing, then duration, and stops as soon as x
      /// reaches the available width. The title is clipped to fit, but the duration is drawn only
      /// if it fits whole.
      /// </summary>
      private void DrawItem(PaintEventArgs e, Size maxSize,
        Image image, string name, TimeSpan duration)
      {
        var g = e.Graphics;

        var x = Theme.LayoutSpacing;
        if (x >= maxSize.Width)
          return;

        if (image is not null)
        {
          var imageY = Convert.ToInt32((maxSize.Height - image.Height) / 2D);
          g.DrawImage(image, x, imageY);

          x += image.Width;
        }

        x += Theme.LayoutSpacing;
        if (x >= maxSize.Width)
          return;

        var font = SystemFonts.Default();
        var titleSize = (Size)g.MeasureString(font, name);

        var titleY = Convert.ToInt32((maxSize.Height - titleSize.Height) / 2D);
        g.DrawText(font, IsSelected ? ItemTheme.AccentActiveTextBrush : ItemTheme.ActiveTextBrush,
          x, titleY, name.FitText(font, maxSize.Width - x));

        x += titleSize.Width;
        x += Theme.LayoutSpacing;
        if (x >= maxSize.Width)
          return;

        // A zero duration, as on an Empty result, draws no duration text.
        if (duration.TotalMilliseconds > 0)
        {
          var durationText = GetDuration(duration);
          var font2 = SystemFonts.Default();
          var durationSize = (Size)g.MeasureString(font2, durationText);

          var whatIfPosX = x + durationSize.Width;
          if (whatIfPosX > maxSize.Width)
            return;

          var durationY = Convert.ToInt32((maxSize.Height - durationSize.Height) / 2);
          g.DrawText(font2, m_theme.DurationTextColor, x, durationY, durationText);
        }
      }

      /// <summary>
      /// Empty results use the neutral test icon; any other result uses the passed or failed icon
      /// based on Success.
      /// </summary>
      private Image GetResultIcon(TestResult result)
      {
        var testIcon = m_theme.TestIcon;
        if (result != TestResult.Empty)
          testIcon = result.Success ? m_theme.PassedTestIcon : m_theme.FailedTestIcon;

        return testIcon;
      }

      /// <summary>
      /// Uses only the minutes, seconds and milliseconds components, so hours are not shown. For
      /// example, 65.03 s gives "1m 5s 30ms", 2 s gives "2s 0ms" and 1 h 2 min gives "2m 0ms".
      /// </summary>
      private static string GetDuration(TimeSpan timeSpan)
      {
        var builder = new System.Text.StringBuilder();

        if (timeSpan.Minutes > 0)
        {
          builder.Append(timeSpan.Minutes);
          builder.Append("m ");
        }

        if (timeSpan.Seconds > 0)
        {
          builder.Append(timeSpan.Seconds);
          builder.Append("s ");
        }

        builder.Append(timeSpan.Milliseconds);
        builder.Append("ms");

        return builder.ToString();
      }

      /// <summary>
      /// The exception text, when present, goes on a new line after the prefix; with no exception
      /// the result is just the prefix.
      /// </summary>
      private static string GetDescription(TestResult result, string prefix)
      {
        var builder = new System.Text.StringBuilder();
        builder.Append(prefix);

        if (result.TryGetException(out var exeption))
        {
          builder.AppendLine();
          builder.Append(exeption.ToString());
        }

        return builder.ToString();
      }
    }

    /// <summary>
    /// Passes the tray's click action to every drawable it creates.
    /// </summary>
    private sealed class ItemCell : LibraryItemCell
      <ItemDrawable, BrowserTreeItem, ItemTheme>
    {
      private readonly Action<BrowserTreeItem> _action;
      public ItemCell(Action<BrowserTreeItem> action) =>
        _action = action;
      
      protected override ItemDrawable CreateDrawable() =>
        new(_action);
    }
  }
}
