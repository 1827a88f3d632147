/*
 * Hosts one collapsible view per query of a script's profiler and keeps those views in step with
 * the profiler's query list, the active theme and a shared set of options and filters.
 * UpdateQueries matches views to queries by reference: it drops views whose query is gone, creates
 * views for new queries, then themes and renders them. Assigning Options or Filters pushes the
 * value into every view and re-renders all of them. The run-navigation methods work by rewriting
 * the run filters this way and then raising RunFiltersChanged. Adding, clearing, resetting or
 * removing queries changes only the profiler, and views follow on the next UpdateQueries.
 */
using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.UI;
using RhinoCodeEditor.Commands;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Extensions;
using RhinoCodeEditor.Profiler.Commands;
using RhinoCodeEditor.Themes;
using System;
using System.Linq;

// ReSharper disable DelegateObtainedFromReflection


namespace RhinoCodeEditor.Profiler.Controls
{
    internal sealed class QueryTray : HeaderedPanel
    {
        // Fields ======================================

        private readonly IProfiler _profiler;

        /// <summary>
        /// Built in UpdateTheme from the active editor theme and handed to every view; it stays
        /// unset until an active theme exists.
        /// </summary>
        private QueryViewTheme _ctxTheme;

        /// <summary>
        /// Backing value only; assigning through Options is what propagates a change to the views.
        /// </summary>
        private QueryViewOptions _options = QueryViewOptions.Default;

        /// <summary>
        /// Shared filters, including whichever run filter or run range filter the Show methods
        /// selected.
        /// </summary>
        private QueryViewFilters _filters = QueryViewFilters.Empty;

        /// <summary>
        /// Left header label, filled from the script in the public constructor.
        /// </summary>
        private readonly CodeLabel _codeLabel = new()
        {
            Spacing = 5,
        };

        /// <summary>
        /// Right-aligned header label showing the selected run context, no run, or all runs.
        /// </summary>
        private readonly ControlTray.TrayContextLabel _ctxLabel = new()
        {
            TextAlignment = TextAlignment.Right,
        };

        /// <summary>
        /// Tray body; its vertical StackLayout holds only QueryTrayView items, which GetViews
        /// relies on when it casts them.
        /// </summary>
        private readonly Panel _viewsPanel = new()
        {
            Content = new StackLayout
            {
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Center,
                AlignLabels = true,
            },
        };


        // Properties ==================================

        public QueryViewOptions Options
        {
            get => _options;
            // Each assignment pushes the options to every view and re-renders them, even when the
            // value is unchanged.
            set
            {
                _options = value;
                OnSharedOptionsChange();
            }
        }

        public QueryViewFilters Filters
        {
            get => _filters;
            // Each assignment copies the filters into every view and re-renders all of them.
            set
            {
                _filters = value;
                OnSharedFiltersChange();
            }
        }

        /// <summary>
        /// Shared placeholder made through the private constructor, so it has header buttons but no
        /// profiler, and it is disabled.
        /// </summary>
        public static QueryTray Empty { get; } = new() { Enabled = false };

        /// <summary>
        /// Raised after each run-selection change, once the new filters have already reached the
        /// views.
        /// </summary>
        public event EventHandler? RunFiltersChanged;


        // Constructors ================================

        private QueryTray()
        {
            // Buttons are built from command instances returned by RCP.Find. The left tray holds
            // the code label; the right tray holds the run label and the run navigation and merge
            // buttons.
            _ = m_header.LeftTray.AddToTray(_codeLabel);
            _ = m_header.RightTray.AddToTray(_ctxLabel);
            m_header.RightTray.AddSpacerToTray(5);
            _ = m_header.RightTray.AddToTray(Profiler.RCP.Find<ShowPreviousRunsCommand>().CreateButton());
            _ = m_header.RightTray.AddToTray(Profiler.RCP.Find<ShowNextRunsCommand>().CreateButton());
            _ = m_header.RightTray.AddToTray(Profiler.RCP.Find<ToggleMergeRunsCommand>().CreateButton());
            m_header.LeftTraysSpacing = RCP.LayoutSpacing;
            m_header.RightTraysSpacing = RCP.LayoutSpacing;
            m_header.LeftTraysPadding = RCP.LayoutPadding;
            m_header.RightTraysPadding = RCP.LayoutPadding;

            // A separator splits the run navigation buttons from the reset and clear buttons.
            m_header.RightTray.AddSeparatorToTray(true);
            _ = m_header.RightTray.AddToTray(Profiler.RCP.Find<ResetQueriesCommand>().CreateButton());
            _ = m_header.RightTray.AddToTray(Profiler.RCP.Find<ClearQueriesCommand>().CreateButton());

            HeaderHeight = RCP.MinHeaderHeight;
        }

        /// <summary>
        /// Binds the tray to the script's profiler, names the script in the header, then builds
        /// views for any queries the profiler already holds.
        /// </summary>
        public QueryTray(Code code)
            : this()
        {
            _profiler = code.Profiler;

            _codeLabel.UpdateFrom(code);

            m_container.Content = _viewsPanel;

            UpdateQueries();
        }

        
        // Private Methods =============================

        private void Add(QueryTrayView queryView)
        {
            // New views start from the shared filters, so a view added while one run is selected
            // shows that same run.
            queryView.Filters = Filters;

            if (_viewsPanel.Content is StackLayout s)
                s.Items.Add(queryView);

            // These subscriptions are undone in Remove.
            queryView.FiltersChanged += OnQueryFiltersChanged;
            queryView.Removed += OnQueryViewRemoved;
        }

        private void Remove(QueryTrayView queryView)
        {
            if (_viewsPanel.Content is StackLayout s)
            {
                // Items is copied before searching; a view that is not in the layout leaves both
                // the panel and its subscriptions untouched.
                StackLayoutItem? si = s.Items.ToList().FirstOrDefault(si => si.Control.Equals(queryView));
                if (si is not null)
                {
                    _ = s.Items.Remove(si);

                    queryView.FiltersChanged -= OnQueryFiltersChanged;
                    queryView.Removed -= OnQueryViewRemoved;
                }
            }
        }


        // Public Methods ==============================

        public System.Collections.Generic.IEnumerable<QueryTrayView> GetViews()
        {
            // Returns a snapshot list, so callers can remove layout items while looping over the
            // result.
            return ((StackLayout) _viewsPanel.Content)
                .Items
                .Select(si => si.Control)
                .Cast<QueryTrayView>()
                .ToList();
        }

        #region IThemeFormView Interface

        public override void UpdateTheme()
        {
            // Without an active theme nothing changes, not even the base panel theme or the views.
            var theme = ThemeRegistry.ActiveTheme;
            if (theme is null)
                return;

            base.UpdateTheme();

            BackgroundColor = theme.FieldColor;

            // Graph colors and the ruler font are converted to display types once here; the time
            // stamp measure gets its own color through WithMeasureColor.
            _ctxTheme = new QueryViewTheme
            {
                Appearance = ThemeRegistry.Appearance,
                CanvasColor = theme.ProfilerGraphCanvasColor.ToDisplayColor(),
                TextColor = theme.ProfilerGraphTextColor.ToDisplayColor(),
                GridColor = theme.ProfilerGraphGridColor.ToDisplayColor(),
                AxisFont = theme.ProfilerRulerFont.ToDisplayFont(),
                AxisTextColor = theme.ProfilerRulerTextColor.ToDisplayColor(),
                AxisTickColor = theme.ProfilerRulerTickColor.ToDisplayColor(),
                AxisBorderColor = theme.ProfilerRulerBorderColor.ToDisplayColor(),
                AxisBackgroundColor = theme.ProfilerRulerBackgroundColor.ToDisplayColor(),
            }.WithMeasureColor<Rhino.Runtime.Code.Execution.Profiling.Measures.TimeStampMeasure>(theme.ProfilerTimeSpanMeasureColor.ToDisplayColor());

            OnSharedThemeChange();
        }

        #endregion IThemeFormView Interface

        /// <summary>
        /// Adds a fresh query to the profiler only; no view appears until UpdateQueries runs.
        /// </summary>
        public void AddQuery<TQuery>()
            where TQuery : IQuery, new()
        {
            _profiler.Queries.Add(new TQuery());
        }

        public void UpdateQueries()
        {
            // Snapshot taken before any change. The removal loop can detach views while iterating,
            // and new queries are compared only against views that existed at the start.
            var views = GetViews();

            // Layout is suspended for the whole batch of removals and additions and resumed once
            // below.
            _viewsPanel.SuspendLayout();

            // remove views (if queries were removed)
            foreach (QueryTrayView queryView in views)
            {
                // Matching is by reference, so a query replaced by an equal but distinct instance
                // gets its view removed and rebuilt.
                if(!_profiler.Queries.Any(q => queryView.Renders(q)))
                    Remove(queryView);
            }

            // add views (only for new queries)
            foreach (IQuery query in _profiler.Queries)
            {
                if (!views.Any(qv => qv.Renders(query)))
                {
                    QueryTrayView? queryView = null;
                    
                    // The query may build its own view context. It is created with default
                    // options, empty filters and an empty theme; Add then replaces the filters
                    // with the shared ones.
                    IQueryViewContext<Control>? viewCtx = query.View<Control>(QueryViewOptions.Default, QueryViewFilters.Empty, QueryViewTheme.Empty);
                    if (viewCtx is not null)
                        queryView = new QueryTrayView(viewCtx);
                    else
                    {
                        // Only duration and coverage queries have a built-in view; any other query
                        // without its own context gets no view and is skipped.
                        QueryTrayView? qtView = QueryTrayView.CreateView(query);
                        if (qtView is not null)
                            queryView = qtView;
                    }

                    if(queryView != null)
                        Add(queryView);
                }
            }

            _viewsPanel.ResumeLayout();

            // Themes every view, new ones included, and renders them through OnSharedThemeChange.
            UpdateTheme();

            // initial render after new controls were added
            views = GetViews();
            // UpdateTheme returns early without an active theme, so this loop makes sure every
            // view is rendered at least once.
            foreach (QueryTrayView queryView in views)
                queryView.Render();
        }

        /// <summary>
        /// Rendering runs through the Filters setter: selecting the latest run rewrites the run
        /// filter, which pushes filters to all views and re-renders them.
        /// </summary>
        public void RenderQueries()
        {
            ShowLastRun();
        }

        /// <summary>
        /// Re-renders each view with its current options, filters and theme, changing none of them.
        /// </summary>
        public void RefreshQueries()
        {
            var views = GetViews();

            foreach (QueryTrayView queryView in views)
                queryView.Render();
        }

        public void ShowFirstRun()
        {
            ShowSpecificRun(Rhino.Runtime.Code.Execution.Profiling.Measures.RunId.First);
        }

        public void ShowLastRun()
        {
            // The run count serves as the latest run's id; for example, three recorded runs select
            // run 3.
            ShowSpecificRun((Rhino.Runtime.Code.Execution.Profiling.Measures.RunId) _profiler.Results.GetRunCount());
        }

        public void ShowSpecificRun(Rhino.Runtime.Code.Execution.Profiling.Measures.RunId runId)
        {
            // A positive id selects a single run: any run range is dropped, and a RunFilter for
            // that id is put first.
            if (runId > Rhino.Runtime.Code.Execution.Profiling.Measures.RunId.Zero)
            {
                _ctxLabel.SelectContext(_profiler.Results.GetContext((int) runId));
                // Setting the property, not the field, is what reaches every view and re-renders
                // them.
                Filters = Filters
                    .Without<Rhino.Runtime.Code.Execution.Profiling.Measures.RunRangeFilter>()
                    .WithFirst(new Rhino.Runtime.Code.Execution.Profiling.Measures.RunFilter(runId));
            }
            else
            {
                // A non-positive id removes both run filters and shows no run in the label.
                _ctxLabel.SetNone();
                Filters = Filters
                    .Without<Rhino.Runtime.Code.Execution.Profiling.Measures.RunRangeFilter>()
                    .Without<Rhino.Runtime.Code.Execution.Profiling.Measures.RunFilter>();
            }

            // Raised only after the label and filters are updated, so handlers see the new
            // selection.
            RunFiltersChanged?.Invoke(this, new EventArgs());
        }

        public void ShowAllRuns()
        {
            _ctxLabel.SetAll();
            // Merging swaps any single-run filter for a range from the first run to the latest,
            // e.g. runs 1 through 4 when four runs exist.
            Filters = Filters.Without<Rhino.Runtime.Code.Execution.Profiling.Measures.RunFilter>()
                .WithFirst(new Rhino.Runtime.Code.Execution.Profiling.Measures.RunRangeFilter(Rhino.Runtime.Code.Execution.Profiling.Measures.RunId.First, (Rhino.Runtime.Code.Execution.Profiling.Measures.RunId) _profiler.Results.GetRunCount()));

            RunFiltersChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// False returns to the latest run, not to the run that was shown before merging.
        /// </summary>
        public void ToggleMergeResults(bool state)
        {
            if (state)
                ShowAllRuns();
            else
                ShowLastRun();
        }

        public void ShowPreviousResults()
        {
            // Without a RunFilter, as when all runs are merged, the step back starts from the
            // latest run, e.g. run 3 when three runs exist.
            Rhino.Runtime.Code.Execution.Profiling.Measures.RunFilter ctxRunFilter = Filters.Get<Rhino.Runtime.Code.Execution.Profiling.Measures.RunFilter>() ?? new Rhino.Runtime.Code.Execution.Profiling.Measures.RunFilter((Rhino.Runtime.Code.Execution.Profiling.Measures.RunId) _profiler.Results.GetRunCount());
            ShowSpecificRun(ctxRunFilter.Id.Previous());
        }

        public void ShowNextResults()
        {
            // Without a RunFilter the step forward starts from the first run; Next also receives
            // the latest run id derived from the run count.
            Rhino.Runtime.Code.Execution.Profiling.Measures.RunFilter ctxRunFilter = Filters.Get<Rhino.Runtime.Code.Execution.Profiling.Measures.RunFilter>() ?? new Rhino.Runtime.Code.Execution.Profiling.Measures.RunFilter(Rhino.Runtime.Code.Execution.Profiling.Measures.RunId.First);
            ShowSpecificRun(ctxRunFilter.Id.Next((Rhino.Runtime.Code.Execution.Profiling.Measures.RunId) _profiler.Results.GetRunCount()));
        }

        public void ResetQueries()
        {
            // Calls Reset on the profiler; no view is re-rendered here.
            _profiler.Reset();
        }

        public void ClearQueries()
        {
            // Views stay in the layout until UpdateQueries finds that their queries are gone.
            _profiler.Queries.Clear();
        }

        public void ResetOptions()
        {
            Options = QueryViewOptions.Default;
        }

        public void ResetFilters()
        {
            // Drops every shared filter, including any run filter or range, and re-renders all
            // views; the run label is left as is and RunFiltersChanged is not raised.
            Filters = QueryViewFilters.Empty;
        }



        /// <summary>
        /// Options, filters and theme all follow one pattern: push the shared value into each view,
        /// then re-render all views once.
        /// </summary>
        private void OnSharedOptionsChange()
        {
            var views = GetViews();
            foreach (QueryTrayView queryView in views)
                queryView.Options = Options;

            RefreshQueries();
        }

        private void OnSharedFiltersChange()
        {
            var views = GetViews();
            foreach (QueryTrayView queryView in views)
                queryView.Filters = Filters;

            RefreshQueries();
        }

        private void OnSharedThemeChange()
        {
            var views = GetViews();
            foreach (QueryTrayView queryView in views)
            {
                queryView.UpdateTheme();
                // The panel's own theme is refreshed first, then the graph theme built in
                // UpdateTheme is applied to the query context.
                queryView.ApplyContextTheme(_ctxTheme);
            }

            RefreshQueries();
        }

        /// <summary>
        /// Copies filter edits made inside one view to the other views. The argument is the
        /// QueryTrayView itself, because it re-raises its context's event with itself, so the
        /// reference check skips the source. Each target is unsubscribed while its filters are set,
        /// in case that assignment raises FiltersChanged again and re-enters this handler.
        /// </summary>
        private void OnQueryFiltersChanged(IQueryViewContext<Control> context)
        {
            var views = GetViews();
            foreach (QueryTrayView queryView in views)
            {
                if (!ReferenceEquals(queryView, context))
                {
                    queryView.FiltersChanged -= OnQueryFiltersChanged;
                    queryView.Filters = context.Filters;
                    queryView.FiltersChanged += OnQueryFiltersChanged;
                }
            }
        }

        private void OnQueryViewRemoved(object? sender, EventArgs b)
        {
            // Removes only the query from the profiler; its view leaves the layout on the next
            // UpdateQueries. The sender is the QueryTrayView that raised Removed.
            _ = _profiler.Queries.Remove(((QueryTrayView) sender!).Query);
        }
    }
}
