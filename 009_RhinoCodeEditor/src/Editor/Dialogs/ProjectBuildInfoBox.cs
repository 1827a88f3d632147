/*
 * Two target drop-downs are built from the project's build and publish target lists and seeded
 * with its current settings. Each selector runs its query on a worker task, fills itself, selects
 * the saved target and raises Edited, so a listening dialog can re-check it once the list arrives.
 * UpdateProject then writes the selected targets back to the project settings.
 */
using Rhino.Runtime.Code.Editing;

namespace RhinoCodeEditor.Editor.Dialogs;

/// <summary>
/// The targets a project is built for and published to. The lists are read off the UI thread
/// (a project may look its build targets up online); until then they are not initialized.
/// </summary>
internal sealed class ProjectBuildInfoBox : Panel
{
    /// <summary>
    /// A drop-down of targets; valid once it holds a selected target.
    /// </summary>
    public sealed class TargetSelector<T> : Panel, IValidatedContext where T : class
    {
        private readonly DropDown _targets = new DropDown();
        private readonly string _title;

        public event Action<IValidatedContext> Edited;

        public bool Initialized { get; private set; }

        public T SelectedTarget => (_targets.SelectedValue as ListItem)?.Tag as T;

        /// <summary>
        /// The result stays Ok until the list has loaded, so a selector that is still loading does
        /// not block the dialog. After that it fails only when nothing is selected, for example
        /// when the query returned no targets.
        /// </summary>
        public Result Result => !Initialized || SelectedTarget is not null ? Result.Ok : Result.Fail(string.Format("Select a {0}".Localize(), _title));

        public TargetSelector(string title, Func<IEnumerable<T>> query, T selected)
        {
            _title = title;
            Content = new TableLayout(new TableRow(new Label { Text = title, Style = "publishDialog.leftLabel" }, new TableCell(_targets, true)));
            // Each change of selection raises Edited so listeners can re-read Result.
            _targets.SelectedIndexChanged += (s, e) => Edited?.Invoke(this);
            Load(query, selected);
        }

        /// <summary>
        /// The constructor starts this without waiting for it. The query runs through Task.Run, so
        /// a slow lookup stays off the caller's thread.
        /// </summary>
        private async void Load(Func<IEnumerable<T>> query, T selected)
        {
            T[] targets;
            try
            {
                targets = await Task.Run(() => query().ToArray());
            }
            catch (Exception ex)
            {
                RhinoCode.Logger.Error($"Error querying {_title} | {ex}");
                // A failing query is logged and treated as an empty list. This leaves the
                // drop-down empty and, once initialized, Result failing.
                targets = Array.Empty<T>();
            }

            foreach (var target in targets)
                _targets.Items.Add(new ListItem { Text = target.ToString(), Tag = target });

            // The saved target is matched by its text, not by reference. If the saved text equals
            // the third item's, index 2 is selected. With no match the first item is selected, and
            // an empty list leaves the index at -1.
            int index = Array.FindIndex(targets, t => t.ToString() == selected?.ToString());
            _targets.SelectedIndex = index >= 0 ? index : targets.Length > 0 ? 0 : -1;
            // Initialized is set only after the items and selection are in place. The Edited that
            // follows reports a Result that now reflects the loaded list.
            Initialized = true;
            Edited?.Invoke(this);
        }
    }

    private readonly IProject _project;

    public TargetSelector<ProjectBuildTarget> BuildTargets { get; }

    public TargetSelector<ProjectPublishTarget> PublishTargets { get; }

    public ProjectBuildInfoBox(RCE rce, IProject project)
    {
        _project = project;
        BuildTargets = new TargetSelector<ProjectBuildTarget>("Build Target".Localize(), () => project.BuildTargets, project.Settings.BuildTarget);
        PublishTargets = new TargetSelector<ProjectPublishTarget>("Publish Target".Localize(), () => project.PublishTargets, project.Settings.PublishTarget);
        Content = new TableLayout { Style = "dialogs.tableContent", Rows = { BuildTargets, PublishTargets } };
    }

    /// <summary>
    /// The selected targets become the project's own.
    /// </summary>
    public void UpdateProject()
    {
        // If nothing is selected, the project's existing target is left unchanged.
        if (BuildTargets.SelectedTarget is { } build)
            _project.Settings.BuildTarget = build;
        if (PublishTargets.SelectedTarget is { } publish)
            _project.Settings.PublishTarget = publish;
    }
}
