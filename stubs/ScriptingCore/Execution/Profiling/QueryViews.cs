// Stands in for the scripting runtime's query views: the context a view of a profiler query draws in, with the options, filters and theme views share.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Display;
using Color = System.Drawing.Color;

namespace Rhino.Runtime.Code.Execution.Profiling
{
  public delegate void QueryContextEventHandler<TControl>(IQueryViewContext<TControl> context);

  public interface IQueryViewContext<TControl>
  {
    string Title { get; }
    TControl Control { get; }
    IQuery Query { get; }
    QueryViewOptions Options { get; set; }
    QueryViewFilters Filters { get; set; }
    QueryViewTheme Theme { get; set; }

    event QueryContextEventHandler<TControl> FiltersChanged;

    void Render();
  }

  /// <summary>A view of a query drawn in a control.</summary>
  public abstract class QueryViewContext<TControl, TQuery> : IQueryViewContext<TControl>, IDisposable
    where TQuery : IQuery
  {
    QueryViewFilters m_filters = QueryViewFilters.Empty;

    public string Title { get; }
    public TControl Control { get; }
    public TQuery Query { get; }
    IQuery IQueryViewContext<TControl>.Query => Query;
    public QueryViewOptions Options { get; set; } = QueryViewOptions.Default;
    public QueryViewTheme Theme { get; set; } = QueryViewTheme.Empty;

    /// <summary>Setting other filters tells the listeners and draws the view again.</summary>
    public QueryViewFilters Filters
    {
      get => m_filters;
      set
      {
        if (ReferenceEquals(m_filters, value))
          return;
        m_filters = value ?? QueryViewFilters.Empty;
        FiltersChanged?.Invoke(this);
        Render();
      }
    }

    public event QueryContextEventHandler<TControl> FiltersChanged;

    protected QueryViewContext(string title, TQuery query, TControl control)
    {
      Title = title;
      Query = query;
      Control = control;
    }

    public abstract void Render();

    public void Dispose() => Dispose(true);

    protected virtual void Dispose(bool disposing) { }
  }

  public sealed class QueryViewOptions
  {
    public static QueryViewOptions Default { get; } = new QueryViewOptions();
  }

  /// <summary>An ordered, unchangeable set of filters; each With/Without gives a new set.</summary>
  public sealed class QueryViewFilters : IEnumerable<IQueryFilter>
  {
    public static QueryViewFilters Empty { get; } = new QueryViewFilters(Enumerable.Empty<IQueryFilter>());

    readonly IQueryFilter[] m_filters;

    QueryViewFilters(IEnumerable<IQueryFilter> filters) { m_filters = filters.ToArray(); }

    public T Get<T>() where T : class, IQueryFilter => m_filters.OfType<T>().FirstOrDefault();

    public QueryViewFilters Without<T>() where T : IQueryFilter => new QueryViewFilters(m_filters.Where(f => f is not T));

    public QueryViewFilters WithFirst(IQueryFilter filter) => new QueryViewFilters(new[] { filter }.Concat(m_filters));

    public QueryViewFilters WithLast(IQueryFilter filter) => new QueryViewFilters(m_filters.Concat(new[] { filter }));

    public IEnumerator<IQueryFilter> GetEnumerator() => ((IEnumerable<IQueryFilter>)m_filters).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  /// <summary>Colours and fonts of query views; unset values leave a view its own.</summary>
  public sealed class QueryViewTheme
  {
    public static QueryViewTheme Empty { get; } = new QueryViewTheme();

    readonly Dictionary<Type, Color> m_measureColors = new Dictionary<Type, Color>();

    public Appearance Appearance { get; set; }
    public Color? CanvasColor { get; set; }
    public Color? TextColor { get; set; }
    public Color? GridColor { get; set; }
    public Font? AxisFont { get; set; }
    public Color? AxisTextColor { get; set; }
    public Color? AxisTickColor { get; set; }
    public Color? AxisBorderColor { get; set; }
    public Color? AxisBackgroundColor { get; set; }

    public QueryViewTheme WithMeasureColor<TMeasure>(Color color) where TMeasure : QueryMeasure
    {
      m_measureColors[typeof(TMeasure)] = color;
      return this;
    }

    public Color? GetMeasureColor<TMeasure>() where TMeasure : QueryMeasure =>
      m_measureColors.TryGetValue(typeof(TMeasure), out var color) ? color : (Color?)null;
  }
}
