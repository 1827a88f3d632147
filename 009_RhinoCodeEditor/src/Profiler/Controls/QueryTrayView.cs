/*
 * Wraps a query's view context in a collapsible panel whose header shows the query title and a
 * remove button. Options, filters, theme, query and rendering are all forwarded to the wrapped
 * context, so the tray can treat the panel itself as the context. Filter changes and remove clicks
 * are re-raised with this panel as the sender. QueryTray relies on that to identify the source
 * view and its query.
 */
using Eto.Forms;
using Rhino.Runtime.Code.Execution.Profiling;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Extensions;
using RhinoCodeEditor.Profiler.Commands;
using System;

namespace RhinoCodeEditor.Profiler.Controls
{
    internal sealed class QueryTrayView : HeaderedPanel, IQueryViewContext<Control>, IDisposable
    {
        // Fields ======================================

        private readonly IQueryViewContext<Control> _queryCtx;
        /// <summary>
        /// Built from this panel's own RemoveQueryCommand instance and placed in the header's right
        /// tray.
        /// </summary>
        private readonly CommandButton _removeQueryCommandButton;


        // Properties ==================================

        private QueryTrayViewCommand RemoveQueryCommand { get; } = new()
        {
            ID = "rhinocode.profiler.removeQuery",
            Title = "Remove Query",
            Description = "Remove Query",
        };


        // Constructors ================================

        public QueryTrayView(IQueryViewContext<Control> context)
        {
            // Stored first, because the header text and the body below are read from the context.
            _queryCtx = context;
            _removeQueryCommandButton = RemoveQueryCommand.CreateButton();

            // Executing the command only raises Removed; the owner decides what removal does.
            RemoveQueryCommand.Executed += OnRemoveQueryCommand;

            m_header.RightTray.AddToTray(_removeQueryCommandButton);
            m_header.DisplayPointerCursor = true;
            m_header.LeftTraysSpacing = RCP.LayoutSpacing;
            m_header.RightTraysSpacing = RCP.LayoutSpacing;
            m_header.LeftTraysPadding = RCP.LayoutPadding;
            m_header.RightTraysPadding = RCP.LayoutPadding;

            HeaderText = _queryCtx.Title;
            HeaderHeight = RCP.MinHeaderHeight;

            // The context's control becomes the body, which header clicks show or hide.
            m_container.Content = _queryCtx.Control;

            // Relayed as this panel's FiltersChanged, so listeners receive the wrapper rather than
            // the inner context.
            _queryCtx.FiltersChanged += OnFiltersChanged;
        }

        /// <summary>
        /// Covers queries that build no view context themselves: duration and coverage queries get
        /// built-in views, and any other type yields null.
        /// </summary>
        public static QueryTrayView? CreateView(IQuery query)
        {
            return query switch
            {
                Rhino.Runtime.Code.Execution.Profiling.Queries.CodeDurationQuery codeDurationQuery =>
                    new QueryTrayView(new Profiler.Views.CodeDurationQueryView(codeDurationQuery)),

                Rhino.Runtime.Code.Execution.Profiling.Queries.CodeCoverageQuery codeCoverageQuery =>
                    new QueryTrayView(new Profiler.Views.CodeCoverageQueryView(codeCoverageQuery)),

                _ => null,
            };
        }


        // IQueryContext Implementation ================

        public string Title => _queryCtx.Title;

        public Control Control => _queryCtx.Control;

        public event QueryContextEventHandler<Control>? FiltersChanged;

        public QueryViewOptions Options
        {
            get => _queryCtx.Options;
            set => _queryCtx.Options = value;
        }

        public QueryViewFilters Filters
        {
            get => _queryCtx.Filters;
            set => _queryCtx.Filters = value;
        }

        public QueryViewTheme Theme
        {
            get => _queryCtx.Theme;
            set => _queryCtx.Theme = value;
        }

        public IQuery Query => _queryCtx.Query;



        // Public Methods ==============================

        public void Render() => _queryCtx.Render();

        public event EventHandler? Removed;

        /// <summary>
        /// Compares by reference, not by equality, which is how QueryTray pairs views with profiler
        /// queries.
        /// </summary>
        public bool Renders(IQuery query) => ReferenceEquals(_queryCtx.Query, query);

        /// <summary>
        /// Equivalent to setting Theme; QueryTray calls it with the graph theme built in its
        /// UpdateTheme.
        /// </summary>
        public void ApplyContextTheme(QueryViewTheme theme)
        {
            _queryCtx.Theme = theme;
        }



        // Event Handlers ==============================

        protected override void OnHeaderClicked(object? sender, Eto.Forms.MouseEventArgs? e)
        {
            // Toggles only the body; the header and its remove button stay visible.
            m_container.Visible = !m_container.Visible;
        }

        private void OnRemoveQueryCommand(object? sender, System.EventArgs e)
        {
            Removed?.Invoke(this, new System.EventArgs());
        }

        private void OnFiltersChanged(IQueryViewContext<Control> context)
        {
            // Passes this panel instead of the inner context, so QueryTray's reference check
            // against its views matches.
            FiltersChanged?.Invoke(this);
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribes before disposing the context, so the context no longer holds this panel
            // through the handler.
            if (disposing)
            {
                _queryCtx.FiltersChanged -= OnFiltersChanged;
                ((IDisposable) _queryCtx).Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
