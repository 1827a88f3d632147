/*
 * Shows the active script project as a tree with its own folders and scripts, a Libraries group
 * and a Shared resources group, and keeps that tree in step with the editor state. UpdateState
 * reacts to project changes: it switches event delivery from the old project to the new one,
 * reloads the tray, and refreshes the header's modified dot. RefreshAsync rebuilds the whole tree
 * from a new root and restores the previous expand states. Library nodes are filled lazily by
 * ExpandItemAsync, which runs the slow expansion of an IFastLibrary on a worker thread. Every list
 * of paths and codes passes through the browser filters. Context menus, tooltips and drag-out of
 * scripts are driven by the node type under the mouse.
 */
using System.Diagnostics;

using Eto.Drawing;
using Eto.Forms;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Storage;
using Rhino.UI;

using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Commands;
using RhinoCodeEditor.Extensions;
using RhinoCodeEditor.Menus;
using RhinoCodeEditor.Registry.Languages;
using RhinoCodeEditor.Themes;

using static Rhino.Runtime.Code.RhinoCode;

namespace RhinoCodeEditor.Editor.Panels.Browsers
{
    internal sealed partial class ProjectTray : BaseBrowserLibraryTray, IOptionsControl, IStatedControl
    {
        #region Fields

        /// <summary>
        /// Editor instance whose ActiveCommands feed the explorer context menus shown for library
        /// nodes.
        /// </summary>
        private readonly RCE _rce;
        private readonly ProjectSaveCommand _saveCmd;
        private readonly ProjectOpenItemCommand _openItemCmd;
        private readonly ProjectAddItemCommand _addItemCmd;
        private readonly ProjectEditItemCommand _editItemCmd;
        private readonly ProjectRemoveItemCommand _removeItemCmd;
        private readonly ProjectAddLibraryCommand _addLibCmd;
        private readonly ProjectAddResourceCommand _addResCmd;
        private readonly ProjectRunItemCommand _runItemCmd;

        /// <summary>
        /// Cell that draws every tree row; UpdateStyle swaps its theme so error icons follow theme
        /// changes.
        /// </summary>
        private readonly ItemCell _dataCell;
        private readonly ModifiedDot _modifiedDot;

        /// <summary>
        /// Distance the pointer must travel with the primary button held on a script before a drag
        /// starts.
        /// </summary>
        private const int GRAB_OFFSET = 6;
        /// <summary>
        /// Script node and press position recorded on mouse-down; both are null when no drag can
        /// start.
        /// </summary>
        private ProjectCodeItem? _grabbedItem;
        private PointF? _grabbedPosition;

        #endregion

        #region Properties

        public bool HasSelectedLibrary => SelectedLibrary != null;

        public bool HasSelectedLibraryCode => SelectedLibraryCode != null;

        public bool HasSelectedResource => SelectedResource != null;

        /// <summary>
        /// Resolves a library both for a library or library-path node and for a library script node
        /// whose parent is a library node, so library commands work with either selected.
        /// </summary>
        public ILanguageLibrary? SelectedLibrary =>
            m_treeControl.SelectedItem switch
            {
                ProjectLibBase plb => plb.Library,
                ProjectLibraryCodeItem plci => plci.Parent switch
                {
                    ProjectLibBase plb => plb.Library,
                    _ => default,
                },
                _ => default,
            };

        public ICode? SelectedLibraryCode =>
            m_treeControl.SelectedItem switch
            {
                ProjectLibraryCodeItem plci => plci.Code ?? null,
                _ => default,
            };

        /// <summary>
        /// Yields the resource only when the selected node is a shared-resource node, otherwise
        /// null.
        /// </summary>
        public ProjectResource? SelectedResource =>
            m_treeControl.SelectedItem as ProjectResourceItem is not ProjectResourceItem rtItem
            ? default
            : rtItem.Resource;

        #endregion

        #region Tree Methods

        /// <summary>
        /// Re-runs the library-changed handling for the same project, which reloads the tray
        /// without changing which project it shows.
        /// </summary>
        public void RefreshProject() => OnLibraryChanged(m_library);

        #endregion

        #region BaseBrowserTray Overrides

        public override BrowsersTray TrayType => BrowsersTray.Project;

        #endregion

        #region Stated Methods

        StateScope IStatedControl.StateScope => StateScope.AnyProjectChange | StateScope.CurrentStateChange;

        /// <summary>
        /// Only project-level changes are handled. A new active project replaces the tray's
        /// library, while storage, library or resource edits in the same project only reload it.
        /// </summary>
        void IStatedControl.UpdateState(RCE rce)
        {
            var state = rce.ActiveState;
            var changes = state.CurrentChange;
            if (changes.AnyProjectChanges())
            {
                if (changes.ActiveProjectChanged)
                {
                    // Stops event delivery from the outgoing project before the new one is
                    // adopted.
                    _ = DropProject(m_library);
                    if (state.ActiveProject?.Project is IProject project && AdoptProject(project))
                    {
                        Enabled = true;
                        _ = SetLibraryAsync(project);
                    }
                    else
                    {
                        // With no active project the tray is disabled and emptied.
                        Enabled = false;
                        ResetLibrary();
                    }
                }
                else if (changes.Project.ProjectStorageChanged || changes.Project.ProjectLibrariesChanged
                    || changes.Project.ProjectResourcesChanged)
                    OnLibraryChanged(m_library);

                // The dot is shown only when the active project's last stored status is Modified;
                // the project name is refreshed in the same call.
                var hasProjectChanges = state.ActiveProject is IStateProject prj1 && prj1.LastStoredStatus == StorageStatus.Modified;
                UpdateHeader(hasProjectChanges);
            }
        }

        #endregion

        #region Options Methods

        OptionsScope IOptionsControl.OptionsScope => OptionsScope.EditorOptions;

        void IOptionsControl.UpdateOptions(RCE rce)
        {
            // New browser filters only take effect on a rebuild, so the tree is refreshed right
            // after. The task is not awaited.
            UpdateFilters(rce.ActiveOptions.BrowserFilters);
            _ = RefreshAsync();
        }

        #endregion

        #region Ui Overrides

        public override void UpdateStyle(RCE rce)
        {
            base.UpdateStyle(rce);

            // A new item theme re-reads the error icon from the now active theme.
            _dataCell.ItemTheme = new();
        }

        #endregion

        #region Refresh Methods

        /// <summary>
        /// Only an IProject library produces a tree. Any other library clears it, and the result
        /// stays Ok.
        /// </summary>
        protected override async Task<Result> RefreshAsync()
        {
            var res = Result.Ok;
            if (m_library is IProject prj)
            {
                // Input is blocked while the new root is built so clicks cannot reach nodes of the
                // old tree.
                m_treeControl.Enabled = false;
                BeginRefresh();

                // Expand states are taken from the old root before it is replaced, so open folders
                // stay open after the rebuild.
                var states = m_root?.GetExpandStates();
                m_root = new ProjectRootItem(prj);
                // TryGetLibraryFilter here always returns false, so refreshes take the unfiltered
                // branch.
                if (TryGetLibraryFilter(out var filter))
                {
                    res = await ExpandProjectAsync(m_root, filter);
                    if (res.Success)
                    {
                        await SetExpandStatesAsync(states, m_root, filter);

                        // The data store is set only after a successful expansion. On failure the
                        // tree keeps its previous content.
                        m_treeControl.DataStore = m_root;
                    }
                }
                else
                {
                    res = await ExpandProjectAsync(m_root);
                    if (res.Success)
                    {
                        await SetExpandStatesAsync(states, m_root);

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
        /// Expands the root's own content, then appends the Libraries and Shared groups after
        /// whatever the expansion added. A failed expansion returns early without adding the
        /// groups.
        /// </summary>
        private async Task<Result> ExpandProjectAsync(LibraryPathItem item)
        {
            try
            {
                var res = await ExpandItemAsync(item);
                if (res.Failure) return res;
                ExpandProjectItemAsync(item);
                return Result.Ok;
            }
            catch (Exception exc)
            {
                // Exceptions are logged and turned into a failed Result, so RefreshAsync
                // re-enables the tree either way.
                RhinoCode.Logger.Error($"Error refreshing project item: {item} | {exc}");
                return Result.Fail(exc.Message, exc);
            }
        }

        /// <summary>
        /// Same as the unfiltered overload, except the filter is passed to the item expansion; the
        /// group nodes added afterwards are not filtered.
        /// </summary>
        private async Task<Result> ExpandProjectAsync(LibraryPathItem item, ILibraryFilter filter)
        {
            try
            {
                var res = await ExpandItemAsync(item, filter);
                if (res.Failure) return res;
                ExpandProjectItemAsync(item);
                return Result.Ok;
            }
            catch (Exception exc)
            {
                RhinoCode.Logger.Error($"Error refreshing project item: {item} | {exc}");
                return Result.Fail(exc.Message, exc);
            }
        }

        /// <summary>
        /// Builds the Libraries and Shared groups from the project's current lists. Each library
        /// and resource becomes one child, in the project's own order without sorting or filtering.
        /// </summary>
        private void ExpandProjectItemAsync(LibraryPathItem item)
        {
            var prj = (IProject)m_library!;

            var libs = new ProjectLibrariesItem();
            foreach (var lib in prj.Libraries)
                libs.Children.Add(new ProjectLibraryItem(lib));

            var res = new ProjectResourcesItem();
            foreach (var resource in prj.Resources)
                res.Children.Add(new ProjectResourceItem(resource));

            item.Children.Add(libs);
            item.Children.Add(res);
        }

        /// <summary>
        /// Library-backed nodes are expanded here. Every other node type falls through to the base
        /// expansion.
        /// </summary>
        protected override async Task<Result> ExpandItemAsync(ITreeGridItem treeitem)
        {
            if (treeitem is ProjectLibBase plitem)
            {
                // A library whose base URI is missing cannot be traversed, so it fails without
                // touching its children.
                if (plitem is ProjectLibraryItem plitem1 && plitem1.IsErrored)
                    return Result.Fail("Error expanding missing project library");

                BeginRefresh();

                var res = await ExpandLibraryAsync(plitem);

                // ExpandLibraryAsync catches its own exceptions, so EndRefresh always pairs with
                // BeginRefresh here.
                EndRefresh();

                // Expanded is set only on success, which keeps a failed library collapsed.
                if (res.Success) plitem.Expanded = true;
                return res;
            }

            return await base.ExpandItemAsync(treeitem);
        }

        /// <summary>
        /// Filtered counterpart of ExpandItemAsync, with the same early failure for errored
        /// libraries and the same Expanded handling.
        /// </summary>
        protected override async Task<Result> ExpandItemAsync(ITreeGridItem treeitem, ILibraryFilter filter)
        {
            if (treeitem is ProjectLibBase plitem)
            {
                if (plitem is ProjectLibraryItem plitem1 && plitem1.IsErrored)
                    return Result.Fail("Error expanding missing project library");

                BeginRefresh();

                var res = await ExpandLibraryAsync(plitem, filter);

                EndRefresh();

                if (res.Success) plitem.Expanded = true;
                return res;
            }

            return await base.ExpandItemAsync(treeitem, filter);
        }

        /// <summary>
        /// Rebuilds a project folder's children from scratch. Sub-folders come first, then scripts,
        /// each set filtered and sorted separately.
        /// </summary>
        protected override async Task<Result> ExpandPathItemAsync(LibraryPathItem item)
        {
            var res = Result.Ok;
            item.Children.Clear();

            try
            {
                var project = (IProject)m_library!;
                // Traverse returns the shelf of direct sub-paths and codes stored at this folder
                // path.
                var shelf = project.Traverse(item.Path);

                // Any path that is not a ProjectPath makes Cast throw. The catch below then
                // reports failure, and the children added so far stay in place.
                foreach (var path in FilterPaths(shelf.GetPaths()).Cast<ProjectPath>())
                {
                    var pi = new ProjectPathItem(project, path);
                    // Top-level folders are expanded one level eagerly so they show their content
                    // right away. Deeper folders wait for the user to open them.
                    if (item.Path.IsRoot)
                        await ExpandItemAsync(pi);

                    item.Children.Add(pi);
                }

                foreach (var code in FilterCodes(shelf.GetCodes()).Cast<ProjectCode>())
                    item.Children.Add(new ProjectCodeItem(code));
            }
            catch (Exception exc)
            {
                RhinoCode.Logger.Error($"Error refreshing project library item: {item} | {exc}");
                res = Result.Fail(exc.Message, exc);
            }

            return res;
        }

        /// <summary>
        /// Same as the unfiltered overload but traverses with the filter and expands top-level
        /// folders with it too.
        /// </summary>
        protected override async Task<Result> ExpandPathItemAsync(LibraryPathItem item, ILibraryFilter filter)
        {
            var res = Result.Ok;
            item.Children.Clear();

            try
            {
                var project = (IProject)m_library!;
                var shelf = project.Traverse(item.Path, filter);

                foreach (var path in FilterPaths(shelf.GetPaths()).Cast<ProjectPath>())
                {
                    var pi = new ProjectPathItem(project, path);
                    if (item.Path.IsRoot)
                        await ExpandItemAsync(pi, filter);

                    item.Children.Add(pi);
                }

                foreach (var code in FilterCodes(shelf.GetCodes()).Cast<ProjectCode>())
                    item.Children.Add(new ProjectCodeItem(code));
            }
            catch (Exception exc)
            {
                RhinoCode.Logger.Error($"Error refreshing project library item: {item} | {exc}");
                res = Result.Fail(exc.Message, exc);
            }

            return res;
        }

        /// <summary>
        /// Lists a library node's children. An IFastLibrary is expanded once per path before
        /// traversal; a path it reports as expanded skips that step.
        /// </summary>
        private async Task<Result> ExpandLibraryAsync(ProjectLibBase item)
        {
            var res = Result.Ok;
            item.Children.Clear();

            try
            {
                var lib = item.Library;
                if (lib is IFastLibrary fastLib && !fastLib.IsExpanded(item.Path))
                {
                    // The tray is disabled during the background expand, and finally re-enables it
                    // even if Expand throws.
                    Enabled = false;
                    try
                    {
                        // Expand can be slow, so it runs on a worker thread while the UI stays
                        // responsive.
                        await Task.Run(() => fastLib.Expand(item.Path));
                    }
                    finally
                    {
                        Enabled = true;
                    }
                }

                var shelf = lib.Traverse(item.Path);
                ExpandLibraryShelfAsync(item, lib, shelf);
            }
            catch (Exception exc)
            {
                RhinoCode.Logger.Error($"Error refreshing project library item: {item} | {exc}");
                res = Result.Fail(exc.Message, exc);
            }

            return res;
        }

        /// <summary>
        /// Filtered expansion. An IFastLibrary is always expanded with the filter, with no check
        /// whether the path is already expanded.
        /// </summary>
        private async Task<Result> ExpandLibraryAsync(ProjectLibBase item, ILibraryFilter filter)
        {
            var res = Result.Ok;
            item.Children.Clear();

            try
            {
                var haveUsedFilter = false;
                var lib = item.Library;
                if (lib is IFastLibrary fastLib)
                {
                    Enabled = false;
                    await Task.Run(() =>
                    {
                        fastLib.Expand(item.Path, filter);
                        haveUsedFilter = true;
                    });
                    Enabled = true;
                }

                // When the fast library has already applied the filter during Expand, the
                // traversal is unfiltered; only non-fast libraries filter during traversal.
                var shelf = haveUsedFilter
                    ? item.Library.Traverse(item.Path)
                    : item.Library.Traverse(item.Path, filter);
                ExpandLibraryShelfAsync(item, item.Library, shelf);
            }
            catch (Exception exc)
            {
                RhinoCode.Logger.Error($"Error refreshing project library item: {item} | {exc}");
                res = Result.Fail(exc.Message, exc);
            }

            return res;
        }

        /// <summary>
        /// Adds sub-path nodes first, then script nodes. Each set goes through the browser filters
        /// and is sorted on its own; path nodes start collapsed.
        /// </summary>
        private void ExpandLibraryShelfAsync(ProjectLibBase item, ILanguageLibrary library, ILibraryShelf shelf)
        {
            foreach (var path in FilterPaths(shelf.GetPaths()))
            {
                var pi = new ProjectLibraryPathItem(library, path, false);
                item.Children.Add(pi);
            }

            foreach (var code in FilterLibraryCodes(shelf.GetCodes()))
            {
                var ci = new ProjectLibraryCodeItem(code);
                item.Children.Add(ci);
            }
        }

        /// <summary>
        /// Returns no filter, so the tray is always built with the unfiltered overloads.
        /// </summary>
        protected override bool TryGetLibraryFilter(out ILibraryFilter? filter)
        {
            filter = default;
            return false;
        }
        #endregion

        #region Context Menus

        /// <summary>
        /// Picks a menu from the node type. Case bodies that return have shown their own menu;
        /// cases that break show nothing beyond what the base call did.
        /// </summary>
        protected override void OnItemContextMenu(BrowserTreeItem item)
        {
            base.OnItemContextMenu(item);

            var prj = (IProject)m_library!;
            switch (item)
            {
                case ProjectPathItem ppi:
                    // Writable project folders offer adding scripts. Read-only ones can only be
                    // opened, and only when their URI maps to a storage entry.
                    if (!ppi.Path.IsReadOnlyCollection)
                    {
                        var menu = new ProjectMenu(prj, ppi.Path, _addItemCmd);
                        menu.Show();
                        return;
                    }
                    if (StorageEntry.TryCreate(ppi.Path.Uri, out var entry))
                    {
                        var menu = new ProjectPathMenu(_openItemCmd, entry);
                        menu.Show();
                        return;
                    }
                    break;

                case ProjectCodeItem pci:
                    {
                        var menu = new ProjectCodeMenu(_openItemCmd, _runItemCmd, pci.Code);
                        menu.Show();
                        return;
                    }

                case ProjectLibrariesItem:
                    {
                        var menu = new ProjectMenu(prj, _addLibCmd);
                        menu.Show();
                        return;
                    }

                case ProjectLibraryItem:
                    break;

                // A mutable stored library is preferred when the library's base maps to one;
                // otherwise the menu works on the library object itself.
                case ProjectLibraryPathItem plpi:
                    if (TryGetStoredLibrary(plpi.Library, out var plib))
                        ExplorerTray.ShowExploreMenu(_rce.ActiveCommands, plib, plpi.Path);
                    else
                        ExplorerTray.ShowExploreMenu(_rce.ActiveCommands, plpi.Library, plpi.Path);
                    break;

                case ProjectLibraryCodeItem plci:
                    // A library script's parent is always a library-backed node. The path defaults
                    // to the library's first path, which is the path a top-level library node
                    // shows, and is replaced by the parent folder's path when the script sits in a
                    // sub-folder.
                    var clib = ((ProjectLibBase)plci.Parent!).Library;
                    var cpath = clib.GetPaths().First();
                    if (plci.Parent is ProjectLibraryPathItem pp) cpath = pp.Path;

                    if (TryGetStoredLibrary(clib, out var storedLib))
                        ExplorerTray.ShowExploreMenu(_rce.ActiveCommands, storedLib, cpath, plci.Code);
                    else
                        ExplorerTray.ShowExploreMenu(_rce.ActiveCommands, clib, cpath, plci.Code);
                    break;

                case ProjectResourcesItem:
                    {
                        var menu = new ProjectMenu(prj, _addResCmd);
                        menu.Show();
                        break;
                    }
            }
        }

        /// <summary>
        /// Context menu whose content depends on which constructor overload runs: add scripts to a
        /// folder, add a library per language, or add shared resources.
        /// </summary>
        private sealed class ProjectMenu : CommandContextMenu
        {
            private readonly IProject _project;
            private readonly ICommandWithArgs<ProjectAddItemCommandArgs> _addCmd;

            public ProjectMenu(IProject project, ProjectPath path, ICommandWithArgs<ProjectAddItemCommandArgs> addCmd)
            {
                _project = project;
                _addCmd = addCmd;

                BuildAddScriptMenus(path);

                UpdateTheme();
            }

            /// <summary>
            /// Adds one entry per editable registered language. Each click runs the add-library
            /// command for that language; the icon is set only when the theme has one.
            /// </summary>
            public ProjectMenu(IProject project, ICommandWithArgs<ProjectAddLibraryCommandArgs> addCmd)
            {
                _project = project;

                var specs = RCE.EditableRegisteredLanguages.Select(e => e.Id);
                foreach (var spec in specs)
                {
                    var mi = new CommandMenuItem(string.Empty)
                    {
                        Text = string.Format(Localization.LocalizeString("Add {0} Library", 590), spec.GetTitle())
                    };
                    mi.Click += (s, e) => addCmd.Execute(new ProjectAddLibraryCommandArgs(project, spec));
                    if (ThemeRegistry.ActiveTheme.TryGetIcon(spec, out var icon))
                        mi.Image = icon;

                    Items.Add(mi);
                }
            }

            public ProjectMenu(IProject project, ICommandWithArgs<ProjectAddResourceCommandArgs> addCmd)
            {
                _project = project;

                // Single entry that runs the add-resource command for the project, using the
                // command's icon.
                var mi = new CommandMenuItem(addCmd.IconId)
                {
                    Text = Localization.LocalizeString("Add Shared Resource(s)", 692),
                    ToolTip = Localization.LocalizeString("Add shared resource(s) to this project", 693),
                };
                mi.Click += (s, e) => addCmd.Execute(new ProjectAddResourceCommandArgs(project));
                Items.Add(mi);

                UpdateTheme();
            }

            /// <summary>
            /// Offers only languages that can be opened, match the folder's language spec and can
            /// execute. The chosen spec is passed with the project and folder to the add-item
            /// command.
            /// </summary>
            private void BuildAddScriptMenus(ProjectPath path)
            {
                Items.Add(new SeparatorMenuItem());

                var specs = RCE.OpenableRegisteredLanguages
                    .WherePasses(path.LanguageSpec)
                    .WhereExecuteCapable()
                    .Select(e => e.Id);

                BuildLanguageMenu(this, specs, spec =>
                {
                    _addCmd.Execute(new ProjectAddItemCommandArgs(_project, path, spec));
                }, Localization.LocalizeString("Add {0} Script(s)", 694));
            }
        }

        /// <summary>
        /// Menu for a read-only project folder with a single entry that opens the folder's storage
        /// entry.
        /// </summary>
        private sealed class ProjectPathMenu : CommandContextMenu
        {
            private readonly ICommandWithArgs<CodeOpenArgs> _openCmd;
            private readonly StorageEntry _entry;

            public ProjectPathMenu(ICommandWithArgs<CodeOpenArgs> openCmd, StorageEntry entry)
            {
                _openCmd = openCmd;
                _entry = entry;

                var openMenuItem = new ButtonMenuItem()
                {
                    Text = string.Format(Localization.LocalizeString("Open {0}", 695), entry.Title)
                };
                openMenuItem.Click += (s, e) => _openCmd.Execute(new CodeOpenArgs(_entry, default));

                Items.Add(openMenuItem);
            }
        }

        /// <summary>
        /// Menu for a project script with two entries, Open and Run; Run passes only the script's
        /// id to the run command.
        /// </summary>
        private sealed class ProjectCodeMenu : CommandContextMenu
        {
            private readonly ICommandWithArgs<CodeOpenArgs> _openCmd;
            private readonly ICommandWithArgs<CodeIdArgs> _runCmd;
            private readonly ICode _code;

            public ProjectCodeMenu(
                ICommandWithArgs<CodeOpenArgs> openCmd,
                ICommandWithArgs<CodeIdArgs> runCodeCmd,
                ICode code)
            {
                _openCmd = openCmd;
                _runCmd = runCodeCmd;
                _code = code;

                var openMenuItem = new ButtonMenuItem()
                {
                    Text = Localization.LocalizeString("Open Script", 724),
                };
                openMenuItem.Click += (s, e) => _openCmd.Execute(new CodeOpenArgs(_code, default));

                var runMenuItem = new ButtonMenuItem()
                {
                    Text = Localization.LocalizeString("Run Script", 725),
                };
                runMenuItem.Click += (s, e) => _runCmd.Execute(new CodeIdArgs(_code.Id));

                Items.Add(openMenuItem);
                Items.Add(runMenuItem);
            }
        }

        #endregion

        #region Filter Methods

        /// <summary>
        /// For each path, the first filter that returns Include or Exclude decides and later
        /// filters are skipped. A path no filter decides on is kept. For example, with filters
        /// [neutral, Exclude] the path is dropped, and with [Include, Exclude] it is kept. Excluded
        /// paths become null and OfType removes them before sorting by URI endpoint.
        /// </summary>
        private IEnumerable<ILibraryPath> FilterPaths(IEnumerable<ILibraryPath> paths)
        {
            return paths
                .Select(p =>
                {
                    foreach (var filter in m_filters)
                    {
                        switch (filter.InspectPath(p))
                        {
                            case BrowserFilterAction.Include:
                                return p;
                            case BrowserFilterAction.Exclude:
                                return null;
                            default:
                                break;
                        }
                    }
                    return p;
                })
                .OfType<ILibraryPath>()
                .OrderBy(p => p, new LibraryPathSorterByUriEndpoint());
        }

        /// <summary>
        /// Same first-decisive-filter rule as FilterPaths, applied to project scripts, which are
        /// then sorted by title.
        /// </summary>
        private IEnumerable<ICode> FilterCodes(IEnumerable<ICode> codes)
        {
            return codes
                .Select(c =>
                {
                    foreach (var filter in m_filters)
                    {
                        switch (filter.InspectCode(c))
                        {
                            case BrowserFilterAction.Include:
                                return c;
                            case BrowserFilterAction.Exclude:
                                return null;
                            default:
                                break;
                        }
                    }
                    return c;
                })
                .OfType<ICode>()
                .OrderBy(c => c.Title);
        }

        /// <summary>
        /// Like FilterCodes, but undecided codes whose language spec is Any are also dropped. A
        /// filter returning Include still keeps such a code, because it returns before this check.
        /// </summary>
        private IEnumerable<ICode> FilterLibraryCodes(IEnumerable<ICode> codes)
        {
            return codes
                .Select(c =>
                {
                    foreach (var filter in m_filters)
                    {
                        switch (filter.InspectCode(c))
                        {
                            case BrowserFilterAction.Include:
                                return c;
                            case BrowserFilterAction.Exclude:
                                return null;
                            default:
                                break;
                        }
                    }

                    if (c.LanguageSpec == LanguageSpec.Any)
                        return null;

                    return c;
                })
                .OfType<ICode>()
                .OrderBy(c => c.Title);
        }

        #endregion

        #region Ui Methods

        /// <summary>
        /// Double-click runs the open-item command with no arguments.
        /// </summary>
        private void OnTreeDoubleClick(object? sender, MouseEventArgs e) => _openItemCmd.Execute();

        /// <summary>
        /// Shows the project name when a library is loaded, or the localized "Project" otherwise.
        /// The modified dot changes only when isModified is given and is always hidden without a
        /// library.
        /// </summary>
        private void UpdateHeader(bool? isModified = default)
        {
            var title = Localization.LocalizeString("Project", 386);
            if (HasLibrary)
            {
                var prjLib = (IProject)m_library!;
                title = prjLib.Identity.Name;

                if (isModified.HasValue)
                    _modifiedDot.Visible = isModified.Value;
            }
            else
                _modifiedDot.Visible = false;

            Title = title;
        }

        /// <summary>
        /// Returns false, leaving exists false, for null or relative URIs, so callers that test
        /// success and not-exists never flag those as missing. URIs with the Base scheme count as
        /// existing without a lookup; all other absolute URIs are checked through the storage
        /// sites.
        /// </summary>
        private static bool TryUriExists(Uri uri, out bool exists)
        {
            exists = false;
            if (uri is null || !uri.IsAbsoluteUri) return false;
            if (uri.Scheme == Base.Scheme)
            {
                exists = true;
                return true;
            }
            exists = StorageSites.Exists(uri);
            return true;
        }

        /// <summary>
        /// Uses the first storage site that handles the library's base URI and succeeds only when
        /// its fast query returns a mutable library for that base and language.
        /// </summary>
        private static bool TryGetStoredLibrary(ILanguageLibrary library, out IStorageSiteMutableLibrary? storedLib)
        {
            storedLib = default;

            var site = StorageSites.OfUri(library.Base).FirstOrDefault();
            if (site is null) return false;

            if (site.QueryFast(library.Base, library.LanguageSpec) is not IStorageSiteMutableLibrary storageSiteLib) return false;
            storedLib = storageSiteLib;

            return true;
        }

        #endregion

        #region Mouse Methods

        /// <summary>
        /// Both grab fields are reset on every press, so a drag can only start from a
        /// primary-button press directly on a project script node.
        /// </summary>
        private void OnMouseDownOnTree(object? sender, MouseEventArgs args)
        {
            _grabbedPosition = default;
            _grabbedItem = default;

            if (args.Buttons != MouseButtons.Primary) return;
            var cell = m_treeControl.GetCellAt(args.Location);

            if (cell.Item is ProjectCodeItem pi)
            {
                _grabbedPosition = args.Location;
                _grabbedItem = pi;
            }
        }

        /// <summary>
        /// Releasing the mouse before the pointer has moved GRAB_OFFSET cancels the pending drag.
        /// </summary>
        private void OnMouseUpOnTree(object? sender, MouseEventArgs e)
        {
            _grabbedPosition = default;
            _grabbedItem = default;
        }

        private void OnMouseMoveOnTree(object? sender, MouseEventArgs args)
        {
            base.OnMouseMove(args);

            var prj = (IProject)m_library!;
            // The tooltip shows the hovered node's URI, with relative URIs resolved against the
            // library base. Off a node it shows the project's storage URI, or clears when the
            // project has no storage.
            if (m_treeControl.GetCellAt(args.Location).Item is BrowserTreeItem bti
                && bti.Uri is not null)
            {
                if (bti.Uri.IsAbsoluteUri) SetTooltip(bti.Uri);
                else SetTooltip(new(m_library.Base, bti.Uri));
            }
            else if (prj.HasStorage) SetTooltip(prj.Storage!.Uri);
            else ClearTooltip();

            // The drag starts once the pointer is GRAB_OFFSET or farther from the press point. For
            // example, from (10,10) a move to (14,14) is about 5.66 away and waits, while (15,14)
            // is about 6.40 away and starts the drag.
            if (_grabbedPosition.HasValue
                && _grabbedPosition.Value.Distance(args.Location) >= GRAB_OFFSET)
            {
                var uri = _grabbedItem!.Code.Uri;
                if (uri is not null)
                {
                    // The payload carries the script URI and, as text, the open command's ID.
                    var data = new DataObject()
                    {
                        Uris = [uri],
                        Text = _openItemCmd.ID
                    };
                    m_treeControl.DoDragDrop(data, DragEffects.Move);
                }

                // The grab is cleared after the attempt whether or not a drag ran, so one press
                // starts at most one drag.
                _grabbedPosition = default;
                _grabbedItem = default;
            }
        }

        /// <summary>
        /// Turns on event delivery for the project that becomes the tray's library; a null project
        /// is refused so UpdateState disables the tray instead.
        /// </summary>
        private static bool AdoptProject(ILibrary project)
        {
            if (project is null) return false;
            project.Events = true;
            return true;
        }

        /// <summary>
        /// Turns off event delivery for the outgoing project. Null is accepted as already dropped.
        /// </summary>
        private static bool DropProject(ILibrary project)
        {
            if (project is null) return true;
            project.Events = false;
            return true;
        }

        #endregion

        #region Unmanaged Methods

        /// <summary>
        /// The tree handlers are detached before base disposal so tree events no longer reach this
        /// tray once disposing has started.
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

        #endregion

        #region Ui - Header Type

        /// <summary>
        /// Fixed-size dot drawn in the header while the project has unsaved changes.
        /// </summary>
        private sealed class ModifiedDot : BaseDrawable
        {
            private Color _color;
            private Size _size = new(6, 6);

            public ModifiedDot() => Size = _size;

            public override void UpdateTheme()
            {
                base.UpdateTheme();

                // The color is read only here, so the dot keeps its old color until UpdateTheme
                // runs after a theme change.
                _color = ThemeRegistry.ActiveTheme.ActiveTextColor;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);

                // The fixed 6x6 dot is centered in the whole control, so a partial repaint draws it
                // in the same place.
                var start = new RectangleF(0, 0, Width, Height).AtCenter(_size);
                e.Graphics.FillEllipse(_color, new(start, _size));
            }
        }
        #endregion
        #region Ui - Item Type

        /// <summary>
        /// Adds the theme's error icon to the library item theme; it stays null when the theme has
        /// none, and errored rows then draw as normal rows.
        /// </summary>
        private sealed class ItemTheme : LibraryItemTheme
        {
            public readonly Icon? MissingIcon;

            public ItemTheme()
            {
                if (ThemeRegistry.ActiveTheme.TryGetIcon("controls.error", out var missingIco))
                    MissingIcon = missingIco;
            }
        }

        private sealed class ItemDrawable : LibraryItemDrawable<BrowserTreeItem, ItemTheme>
        {
            /// <summary>
            /// Errored rows reserve room on the right for the error icon and show the diagnostic
            /// message as the tooltip. With width 200, height 24, a 16x16 icon and padding 4, the
            /// icon is drawn at x 180, y 4, and the item is drawn into a width of 176.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                var gfx = e.Graphics;
                var size = Size;

                if (Item is IProjectItem ipItem && ipItem.IsErrored
                    && m_theme.MissingIcon is Icon icon)
                {
                    ToolTip = ipItem.Message;

                    var x = size.Width - icon.Size.Width - Theme.LayoutPadding;
                    var y = Convert.ToInt32((size.Height - icon.Size.Height) / 2);

                    DrawItem(e, new(x - Theme.LayoutPadding, size.Height));
                    gfx.DrawImage(icon, new RectangleF(x, y, icon.Size.Width, icon.Size.Height));
                }
                else
                {
                    // The tooltip is cleared for healthy rows because drawables can be reused for
                    // different items.
                    ToolTip = string.Empty;
                    DrawItem(e, size);
                }
            }
        }

        private sealed class ItemCell : LibraryItemCell<ItemDrawable, BrowserTreeItem, ItemTheme>
        {
            protected override ItemDrawable CreateDrawable() => new();
        }
        #endregion
        #region Ui - Tree Types

        /// <summary>
        /// Project folder node whose diagnosis, when one is available, sets the error flag and
        /// message and removes any children.
        /// </summary>
        private sealed class ProjectPathItem : LibraryPathItem<ProjectPath>, IProjectItem
        {
            public bool IsLibraryPath { get; }
            public bool IsErrored { get; }
            public string Message { get; } = string.Empty;

            public ProjectPathItem(IProject project, ProjectPath path) : base(path)
            {
                if (ThemeRegistry.ActiveTheme.TryGetIcon(project, path, out var icon))
                    Image = icon;
                Values = [Image, Title];

                if (path.TryDiagnose(out var diagnosis))
                {
                    // Only a non-empty diagnosis marks the node errored, but any successful
                    // diagnosis clears its children.
                    IsErrored = diagnosis.Length > 0;
                    Message = $"{diagnosis}";
                    Children.Clear();
                }
            }
        }

        private sealed class ProjectRootItem : LibraryRootItem
        {
            public ProjectRootItem(IProject project) : base(project) { }
        }

        private sealed class ProjectCodeItem : LibraryScriptItem<ProjectCode>, IProjectItem
        {
            public bool IsErrored { get; }
            public string Message { get; } = string.Empty;

            /// <summary>
            /// Project script node. Legacy scripts get a suffixed title before the row values are
            /// built, so the suffix appears in the tree.
            /// </summary>
            public ProjectCodeItem(ProjectCode code) : base(code)
            {
                if (ProjectCodeExposure.Legacy == Code.Exposure)
                    Title = string.Format(Localization.LocalizeString("{0} (Legacy)", 524), Title);

                SetValues();

                if (code.TryDiagnose(out var diagnosis))
                {
                    IsErrored = diagnosis.Length > 0;
                    Message = $"{diagnosis}";
                }
            }

            private void SetValues()
            {
                // Regular scripts use the default icon style; any other exposure uses the program
                // style.
                var exposure = Code.Exposure == ProjectCodeExposure.Regular
                    ? IconStyle.Default
                    : IconStyle.Program;
                if (ThemeRegistry.ActiveTheme.TryGetIcon(Code, out var icon, exposure))
                    Image = icon;
                Values = [Image, Title];
            }
        }

        /// <summary>
        /// Base of nodes that browse inside a language library, so each node keeps the library it
        /// belongs to beside its path.
        /// </summary>
        private abstract class ProjectLibBase : LibraryPathItem<ILibraryPath>
        {
            public ILanguageLibrary Library { get; }

            public ProjectLibBase(ILanguageLibrary library, ILibraryPath path, bool expanded = false) : base(path, expanded)
                => Library = library;

            /// <summary>
            /// Two library nodes are equal only if the base comparison succeeds and their library
            /// names match, so equal paths in different libraries compare unequal.
            /// </summary>
            public override bool Equals(ILibraryExpandable other)
            {
                var res = base.Equals(other);
                if (other is ProjectLibBase plb)
                    res &= Library.Name == plb.Library.Name;
                return res;
            }
        }

        /// <summary>
        /// Group node for the project's libraries, keyed by a relative URI built from the localized
        /// label.
        /// </summary>
        private sealed class ProjectLibrariesItem : LibraryUriItem
        {
            public ProjectLibrariesItem() : base(new Uri(Localization.LocalizeString(@"Libraries/", 525), UriKind.Relative), true)
            {
                if (ThemeRegistry.ActiveTheme.TryGetIcon("editor.browsers.folder.libs", out var icon))
                    Image = icon;
                Values = [Image, Title];
            }
        }

        private sealed class ProjectLibraryItem : ProjectLibBase, IProjectItem
        {
            public bool IsErrored { get; }
            public string Message { get; } = string.Empty;

            /// <summary>
            /// Shows the library's first path, titled by the endpoint of its base URI. If that base
            /// URI is absolute and missing from storage, the node is flagged errored, has its
            /// children cleared and refuses expansion.
            /// </summary>
            public ProjectLibraryItem(ILanguageLibrary library) : base(library, library.GetPaths().First())
            {
                Title = library.Base.GetEndpointTitle();

                if (ThemeRegistry.ActiveTheme.TryGetIcon(library.LanguageSpec, out var icon))
                    Image = icon;
                Values = [Image, Title];

                if (TryUriExists(library.Base, out var exists) && !exists)
                {
                    IsErrored = true;
                    Message = Localization.LocalizeString("Library path is missing", 552);
                    Children.Clear();
                }
            }
        }

        /// <summary>
        /// Sub-folder node inside a library, with its icon picked by library and path.
        /// </summary>
        private sealed class ProjectLibraryPathItem : ProjectLibBase
        {
            public ProjectLibraryPathItem(ILanguageLibrary library, ILibraryPath path, bool expanded = false) : base(library, path, expanded)
            {
                if (ThemeRegistry.ActiveTheme.TryGetIcon(library, path, out var icon))
                    Image = icon;
                Values = [Image, Title];
            }
        }

        /// <summary>
        /// Script node inside a library, with its icon picked by language spec only.
        /// </summary>
        private sealed class ProjectLibraryCodeItem : LibraryScriptItem
        {
            public ProjectLibraryCodeItem(ICode code) : base(code)
            {
                if (ThemeRegistry.ActiveTheme.TryGetIcon(code.LanguageSpec, out var icon))
                    Image = icon;
                Values = [Image, Title];
            }
        }

        /// <summary>
        /// Group node for shared resources, keyed by a relative URI built from the localized label.
        /// </summary>
        private sealed class ProjectResourcesItem : LibraryUriItem
        {
            public ProjectResourcesItem() : base(new Uri(Localization.LocalizeString(@"Shared/", 526), UriKind.Relative), true)
            {
                if (ThemeRegistry.ActiveTheme.TryGetIcon("editor.browsers.folder.data", out var icon))
                    Image = icon;
                Values = [Image, Title];
            }
        }

        private sealed class ProjectResourceItem : BrowserTreeItem, IProjectItem
        {
            public ProjectResource Resource { get; }
            public bool IsErrored { get; }
            public string Message { get; } = string.Empty;

            /// <summary>
            /// Shared resource node. The icon comes from its URI, falls back to a generic file
            /// icon, and is flagged errored when the URI is absolute and missing.
            /// </summary>
            public ProjectResourceItem(ProjectResource resource)
            {
                Resource = resource;
                Uri = resource.Uri;

                if (ThemeRegistry.ActiveTheme.TryGetIcon(Uri, out var icon))
                    Image = icon;
                else if (ThemeRegistry.ActiveTheme.TryGetIcon("files.any", out var fileIcon))
                    Image = fileIcon;

                Title = resource.Title;
                Values = [Image, Title];

                if (TryUriExists(resource.Uri, out var exists) && !exists)
                {
                    IsErrored = true;
                    Message = Localization.LocalizeString("Shared item is missing", 553);
                    Children.Clear();
                }
            }
        }

        /// <summary>
        /// Lets ItemDrawable detect errored nodes of any type through one test.
        /// </summary>
        private interface IProjectItem
        {
            bool IsErrored { get; }
            string Message { get; }
        }

        #endregion
    }
}
