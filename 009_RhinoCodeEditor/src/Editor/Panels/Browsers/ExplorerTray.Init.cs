/*
 * Builds the explorer tray from its open, add, rename, remove and change-directory commands with a
 * search box, and keeps it in step with the editor state. New search criteria are copied into its
 * inputs and refresh a loaded library, and a new directory starts a fresh exploration. It also
 * builds the context menus for folders and codes, and a pick prompt whose chosen code is opened
 * through the open command.
 */
using RhinoCodeEditor.Dialogs;
using RhinoCodeEditor.Editor.Commands;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Panels.Browsers
{
  internal partial class ExplorerTray
  {
    public ExplorerTray(RCE rce)
      : base(rce, LOC.STR("Explorer"),
        rce.ActiveCommands.Find<ExplorerOpenItemCommand>(),
        rce.ActiveCommands.Find<ExplorerAddItemCommand>(),
        rce.ActiveCommands.Find<ExplorerRenameItemCommand>(),
        rce.ActiveCommands.Find<ExplorerRemoveItemCommand>(),
        rce.ActiveCommands.Find<ExplorerChangeDirectoryCommand>(),
        showSearch: true)
    {
      // Widens the tray's state scope with directory changes, which UpdateState checks below.
      StateScope |= StateScope.ExplorerDirectoryChanged;
    }

    /// <summary>
    /// The explorer follows the state's directory and search criteria.
    /// </summary>
    public override void UpdateState(RCE rce)
    {
      base.UpdateState(rce);

      var state = rce.ActiveState;
      var change = state.CurrentChange;

      if (change.ExplorerSearchCriteriaChanged)
      {
        SetCriteriaOptions(state.ActiveExplorerSearchCriteria);
        SetInputBoxContents(state.ActiveExplorerSearchCriteria);
        // A refresh needs a loaded library; the task is not awaited, so UpdateState returns at
        // once.
        if (HasLibrary)
          _ = RefreshAsync();
      }

      // Both changes can come in one update; the criteria are applied first, then the directory is
      // explored, also without waiting.
      if (change.ExplorerDirectoryChanged)
        _ = ExploreAsync(rce, state.ExplorerDirectory);
    }

    /// <summary>
    /// Lets the user pick one of the codes the explorer lists and opens it.
    /// </summary>
    public async void PromptFiles(RCE rce)
    {
      // With no library loaded there are no codes to offer, so no prompt is shown.
      if (!HasLibrary)
        return;

      // The prompt offers only the codes that pass the tray's current filter.
      var selector = new CodeSelector(FilterCodes(m_library.GetCodes()));
      await rce.PromptPickValueAsync(selector);

      // Nothing is opened when the prompt ends with no item picked.
      if (selector.GetSelectedCode() is { } code)
        m_openItemCommand.Execute(new CodeOpenArgs(code, true));
    }

    /// <summary>
    /// Shows the menu of a folder or code of a writable library: add, and for a code open, rename
    /// and remove.
    /// </summary>
    public static void ShowExploreMenu(ICommands cmds, IStorageSiteMutableLibrary library, ILibraryPath path, ICode code = null)
    {
      var menu = new ExploreMenu();

      if (code is not null)
        AddMenuItem(menu, cmds.Find<ExplorerOpenItemCommand>(), () => cmds.Find<ExplorerOpenItemCommand>().Execute(new CodeOpenArgs(code, true)));

      // On a read-only library a code gets only the open item, and a folder gets none.
      if (!library.IsReadOnly)
      {
        AddMenuItem(menu, cmds.Find<ExplorerAddItemCommand>(), () => cmds.Find<ExplorerAddItemCommand>().Execute(new ExplorerCommandArgs(library)));
        if (code is not null)
        {
          AddMenuItem(menu, cmds.Find<ExplorerRenameItemCommand>(), () => cmds.Find<ExplorerRenameItemCommand>().Execute(new ExplorerItemCommandArgs(library, code)));
          AddMenuItem(menu, cmds.Find<ExplorerRemoveItemCommand>(), () => cmds.Find<ExplorerRemoveItemCommand>().Execute(new ExplorerItemCommandArgs(library, code)));
        }
        else
        {
          // With no code given, rename and remove act on the folder path instead.
          AddMenuItem(menu, cmds.Find<ExplorerRenameItemCommand>(), () => cmds.Find<ExplorerRenameItemCommand>().Execute(new ExplorerPathCommandArgs(library, path)));
          AddMenuItem(menu, cmds.Find<ExplorerRemoveItemCommand>(), () => cmds.Find<ExplorerRemoveItemCommand>().Execute(new ExplorerPathCommandArgs(library, path)));
        }
      }

      // A folder of a read-only library leaves the menu empty, so nothing is shown.
      if (menu.Items.Count > 0)
        menu.Show();
    }

    /// <summary>
    /// A library the editor cannot change only offers to open a code.
    /// </summary>
    public static void ShowExploreMenu(ICommands cmds, ILanguageLibrary library, ILibraryPath path, ICode code = null)
    {
      // A folder gets no menu here, since opening a code is the only action offered.
      if (code is null)
        return;

      var menu = new ExploreMenu();
      AddMenuItem(menu, cmds.Find<ExplorerOpenItemCommand>(), () => cmds.Find<ExplorerOpenItemCommand>().Execute(new CodeOpenArgs(code, true)));
      menu.Show();
    }

    private static void AddMenuItem(ContextMenu menu, BaseCommand command, System.Action action)
    {
      var item = new ButtonMenuItem { Text = command.Title, ToolTip = command.Description };
      // The action is captured, and the lambdas passed in call Find again, so the command is
      // looked up at each click.
      item.Click += (s, e) => action();
      menu.Items.Add(item);
    }

    public partial class ItemsLibrary : StorageSiteMutableFastLibrary<StorageEntry>
    {
      public ItemsLibrary(IStorageSite site, Uri directory, LanguageSpec languageSpec) : base(site, directory, languageSpec) { }
    }

    /// <summary>
    /// Offers the codes by title; the one picked is remembered.
    /// </summary>
    private sealed class CodeSelector : IPromptPickValueSelector
    {
      private readonly Item[] _items;

      /// <summary>
      /// The codes are read once into an array, so the items offered are the same ones checked
      /// later for selection.
      /// </summary>
      public CodeSelector(IEnumerable<ICode> codes) => _items = codes.Select(c => new Item(c)).ToArray();

      public string Prompt { get; } = LOC.STR("Open File");

      public IEnumerable<PromptItem> GetValueItems() => _items;

      /// <summary>
      /// Returns the first item marked as selected, or null when none was picked.
      /// </summary>
      public ICode GetSelectedCode() => _items.FirstOrDefault(i => i.IsSelected)?.Code;

      private sealed class Item : PromptItem
      {
        public Item(ICode code)
        {
          Code = code;
          Title = code.Title;
        }

        public ICode Code { get; }

        public bool IsSelected { get; private set; }

        public override void UpdateTheme()
        {
          base.UpdateTheme();
          // The icon is set only when the active theme has one for the code's language, and it is
          // fetched again at each theme update.
          if (ThemeRegistry.ActiveTheme.TryGetIcon(Code.LanguageSpec, out var icon, IconStyle.Default, IconSize.Compact))
            Image = icon;
        }

        protected override void OnSelected()
        {
          base.OnSelected();
          // Records the pick so GetSelectedCode can read it after the prompt is finished.
          IsSelected = true;
        }
      }
    }
  }
}
