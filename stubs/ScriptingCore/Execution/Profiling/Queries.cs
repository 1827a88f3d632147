// Stands in for the scripting runtime's profiler queries: what a profiler measures, the entries a query's result holds and how a result is filtered and measured.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Rhino.Runtime.Code.Execution.Profiling.Measures;

namespace Rhino.Runtime.Code.Execution.Profiling
{
  public interface IQuery
  {
    IQueryResult Result { get; }

    /// <summary>The query's own view, or null when it has none.</summary>
    IQueryViewContext<TControl> View<TControl>(QueryViewOptions options, QueryViewFilters filters, QueryViewTheme theme);
  }

  /// <summary>A query whose result is every entry of the profiled runs it keeps.</summary>
  public abstract class Query : IQuery
  {
    public IQueryResult Result { get; private set; } = QueryResult.Empty;

    public virtual IQueryViewContext<TControl> View<TControl>(QueryViewOptions options, QueryViewFilters filters, QueryViewTheme theme) => null;

    protected virtual bool Keeps(QueryEntry entry) => true;

    internal void Compute(ProfilerResults results) => Result = new QueryResult(results.Entries.Where(Keeps));
  }

  public sealed class QueryCollection : ObservableCollection<IQuery>
  {
    public bool Contains<TQuery>() where TQuery : IQuery => this.OfType<TQuery>().Any();

    ProfilerResults m_results;

    internal void Compute(ProfilerResults results)
    {
      m_results = results;
      foreach (var query in this.OfType<Query>())
        query.Compute(results);
    }

    protected override void InsertItem(int index, IQuery item)
    {
      if (m_results is not null)
        (item as Query)?.Compute(m_results);
      base.InsertItem(index, item);
    }
  }

  /// <summary>One traced frame of a profiled run, time-stamped from the run's start.</summary>
  public sealed class QueryEntry
  {
    public RunId Run { get; }
    public ContextId Context { get; }
    public SourceId Source { get; }
    public SourceLine Line { get; }
    public ExecEvent Event { get; }
    public TimeStamp Time { get; }

    public QueryEntry(RunId run, ContextId context, SourceId source, SourceLine line, ExecEvent execEvent, TimeStamp time)
    {
      Run = run;
      Context = context;
      Source = source;
      Line = line;
      Event = execEvent;
      Time = time;
    }

    public T GetValue<T>()
    {
      object value = typeof(T) == typeof(RunId) ? Run
        : typeof(T) == typeof(ContextId) ? Context
        : typeof(T) == typeof(SourceId) ? Source
        : typeof(T) == typeof(SourceLine) ? Line
        : typeof(T) == typeof(TimeStamp) ? Time
        : typeof(T) == typeof(ExecEvent) ? (object)Event
        : throw new NotSupportedException(typeof(T).Name);
      return (T)value;
    }

    public override string ToString() => $"{(int)Run} {Context.Value} {Source.Uri}:{Line.Value} {Event} {Time.Value}";
  }

  public interface IQueryFilter
  {
    bool Keeps(QueryEntry entry);
  }

  public interface IQueryResult : IEnumerable<QueryEntry>
  {
    int Count { get; }

    IQueryResult Filter(QueryViewFilters filters);

    IQueryResult Filter(params IQueryFilter[] filters);

    TMeasure GetMeasure<TMeasure>() where TMeasure : QueryMeasure, new();

    TRange GetRange<TMeasure, TRange>() where TMeasure : QueryRangeMeasure<TRange>, new();
  }

  public sealed class QueryResult : IQueryResult
  {
    public static QueryResult Empty { get; } = new QueryResult(Enumerable.Empty<QueryEntry>());

    readonly QueryEntry[] m_entries;

    public QueryResult(IEnumerable<QueryEntry> entries) { m_entries = entries.ToArray(); }

    public int Count => m_entries.Length;

    public IQueryResult Filter(QueryViewFilters filters) => Filter(filters.ToArray());

    public IQueryResult Filter(params IQueryFilter[] filters) => new QueryResult(m_entries.Where(e => filters.All(f => f.Keeps(e))));

    public TMeasure GetMeasure<TMeasure>() where TMeasure : QueryMeasure, new() => new TMeasure { Result = this };

    public TRange GetRange<TMeasure, TRange>() where TMeasure : QueryRangeMeasure<TRange>, new() => GetMeasure<TMeasure>().ComputeRange();

    public IEnumerator<QueryEntry> GetEnumerator() => ((IEnumerable<QueryEntry>)m_entries).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  /// <summary>A value measured over the entries of a query result.</summary>
  public abstract class QueryMeasure
  {
    public IQueryResult Result { get; internal set; } = QueryResult.Empty;
  }

  /// <summary>A measure whose values form a range (the runs, contexts or sources of a result).</summary>
  public abstract class QueryRangeMeasure<TRange> : QueryMeasure
  {
    public abstract TRange ComputeRange();
  }
}

namespace Rhino.Runtime.Code.Execution.Profiling.Queries
{
  /// <summary>How long the runs of a code take.</summary>
  public sealed class CodeDurationQuery : Query { }

  /// <summary>Which lines of a code the runs reach, and when.</summary>
  public sealed class CodeCoverageQuery : Query { }
}
