// Stands in for the scripting runtime's profiler measures: time stamps, run ids, contexts, sources and lines of profiled entries, their ranges and the filters over them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Execution.Profiling.Measures
{
  /// <summary>A time from the start of a run.</summary>
  public readonly struct TimeStamp : IComparable<TimeStamp>
  {
    public static TimeStamp Zero { get; } = new TimeStamp(TimeSpan.Zero);

    public TimeSpan Value { get; }

    public TimeStamp(TimeSpan value) { Value = value; }

    public static TimeStamp FromTicks(long ticks) => new TimeStamp(TimeSpan.FromTicks(ticks));

    public int CompareTo(TimeStamp other) => Value.CompareTo(other.Value);

    public static TimeStamp operator +(TimeStamp a, TimeStamp b) => new TimeStamp(a.Value + b.Value);
    public static bool operator <(TimeStamp a, TimeStamp b) => a.Value < b.Value;
    public static bool operator >(TimeStamp a, TimeStamp b) => a.Value > b.Value;
    public static bool operator <=(TimeStamp a, TimeStamp b) => a.Value <= b.Value;
    public static bool operator >=(TimeStamp a, TimeStamp b) => a.Value >= b.Value;

    public override string ToString() => Value.ToString();
  }

  public readonly struct TimeStampRange
  {
    public TimeStamp Min { get; }
    public TimeStamp Max { get; }

    public TimeStampRange(TimeStamp min, TimeStamp max)
    {
      Min = min;
      Max = max;
    }

    public static TimeStampRange operator +(TimeStampRange range, TimeStamp offset) => new TimeStampRange(range.Min + offset, range.Max + offset);
  }

  /// <summary>The time stamps of a result's entries.</summary>
  public sealed class TimeStampMeasure : QueryMeasure
  {
    /// <summary>From the earliest to the latest time stamp of the result's entries.</summary>
    public TimeStampRange ComputeRangeByContext(IQueryResult result) => RangeOf(result);

    /// <summary>From the earliest to the latest time stamp of the entries of a context.</summary>
    public TimeStampRange ComputeRangeByContext(ContextId context) => RangeOf(Result.Where(e => e.Context.Equals(context)));

    static TimeStampRange RangeOf(IEnumerable<QueryEntry> entries)
    {
      var times = entries.Select(e => e.Time).ToArray();
      return times.Length == 0 ? new TimeStampRange(TimeStamp.Zero, TimeStamp.Zero) : new TimeStampRange(times.Min(), times.Max());
    }
  }

  /// <summary>A profiled run, counted from one (zero is no run).</summary>
  public readonly struct RunId : IEquatable<RunId>
  {
    public static RunId Zero { get; } = new RunId(0);
    public static RunId First { get; } = new RunId(1);

    readonly int m_value;

    RunId(int value) { m_value = value; }

    public RunId Previous() => m_value > 1 ? new RunId(m_value - 1) : First;

    public RunId Next(RunId last) => m_value < last.m_value ? new RunId(m_value + 1) : last;

    public bool Equals(RunId other) => m_value == other.m_value;
    public override bool Equals(object obj) => obj is RunId other && Equals(other);
    public override int GetHashCode() => m_value;

    public static explicit operator RunId(int value) => new RunId(value);
    public static explicit operator int(RunId id) => id.m_value;
    public static bool operator >(RunId a, RunId b) => a.m_value > b.m_value;
    public static bool operator <(RunId a, RunId b) => a.m_value < b.m_value;

    public override string ToString() => m_value.ToString();
  }

  /// <summary>Runs in order; made from the first to the last run, or from the runs a result holds.</summary>
  public sealed class RunRange : IEnumerable<RunId>, IEquatable<RunRange>
  {
    public RunId[] Ids { get; }

    public RunRange(RunId first, RunId last) : this(Enumerable.Range((int)first, Math.Max(0, (int)last - (int)first + 1)).Select(i => (RunId)i)) { }

    internal RunRange(IEnumerable<RunId> ids) { Ids = ids.Distinct().OrderBy(i => (int)i).ToArray(); }

    public bool Includes(RunId id) => Ids.Contains(id);

    public bool Equals(RunRange other) => other is not null && Ids.SequenceEqual(other.Ids);
    public override bool Equals(object obj) => Equals(obj as RunRange);
    public override int GetHashCode() => Ids.Length;

    public IEnumerator<RunId> GetEnumerator() => ((IEnumerable<RunId>)Ids).GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public sealed class RunMeasure : QueryRangeMeasure<RunRange>
  {
    public override RunRange ComputeRange() => new RunRange(Result.Select(e => e.Run));
  }

  public readonly struct ContextId : IEquatable<ContextId>
  {
    public ContextIdentity Value { get; }

    public ContextId(ContextIdentity value) { Value = value ?? ContextIdentity.Unknown; }

    public bool Equals(ContextId other) => Value == other.Value;
    public override bool Equals(object obj) => obj is ContextId other && Equals(other);
    public override int GetHashCode() => Value?.GetHashCode() ?? 0;
  }

  public sealed class ContextRange : IEnumerable<ContextId>
  {
    public ContextId[] Ids { get; }

    internal ContextRange(IEnumerable<ContextId> ids) { Ids = ids.Distinct().ToArray(); }

    public IEnumerator<ContextId> GetEnumerator() => ((IEnumerable<ContextId>)Ids).GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public sealed class ContextMeasure : QueryRangeMeasure<ContextRange>
  {
    public override ContextRange ComputeRange() => new ContextRange(Result.Select(e => e.Context));
  }

  /// <summary>The size of a source in lines.</summary>
  public readonly struct SourceSize
  {
    public int Height { get; }

    public SourceSize(int height) { Height = height; }
  }

  /// <summary>A profiled source: its uri and its size.</summary>
  public readonly struct SourceId : IEquatable<SourceId>
  {
    public Uri Uri { get; }
    public SourceSize Size { get; }

    public SourceId(Uri uri, SourceSize size)
    {
      Uri = uri;
      Size = size;
    }

    public bool Equals(SourceId other) => Uri == other.Uri;
    public override bool Equals(object obj) => obj is SourceId other && Equals(other);
    public override int GetHashCode() => Uri?.GetHashCode() ?? 0;
  }

  public sealed class SourceRange : IEnumerable<SourceId>
  {
    public SourceId[] Ids { get; }

    internal SourceRange(IEnumerable<SourceId> ids) { Ids = ids.Distinct().ToArray(); }

    public IEnumerator<SourceId> GetEnumerator() => ((IEnumerable<SourceId>)Ids).GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public sealed class SourceMeasure : QueryRangeMeasure<SourceRange>
  {
    public override SourceRange ComputeRange() => new SourceRange(Result.Select(e => e.Source));
  }

  /// <summary>A line of a source, counted from one.</summary>
  public readonly struct SourceLine
  {
    public int Value { get; }

    public SourceLine(int value) { Value = value; }
  }

  public sealed class RunFilter : IQueryFilter
  {
    public RunId Id { get; }

    public RunFilter(RunId id) { Id = id; }

    public bool Keeps(QueryEntry entry) => entry.Run.Equals(Id);
  }

  public sealed class RunRangeFilter : IQueryFilter
  {
    public RunRange Range { get; }

    public RunRangeFilter(RunId first, RunId last) { Range = new RunRange(first, last); }

    public bool Keeps(QueryEntry entry) => Range.Includes(entry.Run);
  }

  public sealed class ContextFilter : IQueryFilter
  {
    public ContextId Id { get; }

    public ContextFilter(ContextId id) { Id = id; }

    public bool Keeps(QueryEntry entry) => entry.Context.Equals(Id);
  }

  public sealed class SourceFilter : IQueryFilter
  {
    public SourceId Id { get; }

    public SourceFilter(SourceId id) { Id = id; }

    public bool Keeps(QueryEntry entry) => entry.Source.Equals(Id);
  }

  /// <summary>Keeps the entries of one kind of trace event.</summary>
  public sealed class TraceEventFilter : IQueryFilter
  {
    /// <summary>The entries of lines reached (step events).</summary>
    public static TraceEventFilter Line { get; } = new TraceEventFilter(ExecEvent.Step);

    readonly ExecEvent m_event;

    TraceEventFilter(ExecEvent execEvent) { m_event = execEvent; }

    public bool Keeps(QueryEntry entry) => entry.Event == m_event;
  }

  /// <summary>Keeps the entries time-stamped within a range.</summary>
  public sealed class TimeStampFilter : IQueryFilter
  {
    public static TimeStampFilter None { get; } = new TimeStampFilter(new TimeStampRange(TimeStamp.Zero, TimeStamp.Zero));

    public TimeStampRange Range { get; }

    public TimeStampFilter(TimeStampRange range) { Range = range; }

    public bool Keeps(QueryEntry entry) => entry.Time >= Range.Min && entry.Time <= Range.Max;
  }
}
