/*
 * Applies a function to each item of a list in parallel, then either returns the results by index
 * or returns them flattened. The first item runs on the calling thread. The remaining items are
 * split into one contiguous range per processor. RunOld uses Parallel.For. Run queues thread-pool
 * work items, waits on a monitor until every worker has finished, and then throws the collected
 * exceptions as one AggregateException.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1;

public static class Grasshopper1ScriptHelpers
{
  /// <summary>
  /// Returns null for null or empty data. For 10 items and 4 processors, the workers cover [1,2),
  /// [2,5), [5,7) and [7,10). Index 0 is skipped because it was already computed.
  /// </summary>
  public static IEnumerable<object> RunOld(Func<object, object> function, IList<object> data, bool flatten)
  {
    if (data is null || data.Count < 1)
      return null;

    var rc = new object[data.Count];
    rc[0] = function(data[0]);

    if (data.Count > 1)
    {
      int dop = Environment.ProcessorCount;
      Parallel.For(0, dop, (workerId) =>
      {
        int i0 = (data.Count * (workerId + 0)) / dop;
        int i1 = (data.Count * (workerId + 1)) / dop;

        if (i0 is 0)
          i0 = 1;

        for (int i = i0; i < i1; ++i)
          rc[i] = function(data[i]);
      });
    }

    // Flattening drops null results and expands enumerable results by one level, keeping their
    // order.
    if (!flatten)
      return rc;

    var flat = new List<object>();
    for (int i = 0; i < rc.Length; ++i)
    {
      var o = rc[i];
      if (o is null)
        continue;

      if (o is not IEnumerable c)
      {
        flat.Add(o);
        continue;
      }

      foreach (var j in c)
        flat.Add(j);
    }
    return flat;
  }

  /// <summary>
  /// Follows the same contract as RunOld, but on explicit thread-pool workers.
  /// </summary>
  public static IEnumerable<object> Run(Func<object, object> function, IList<object> data, bool flatten)
  {
    if (data is null || data.Count < 1)
      return null;

    var rc = new object[data.Count];
    rc[0] = function(data[0]);

    if (data.Count > 1)
    {
      
      ThreadPool.GetMaxThreads(out var prevWorker, out var prevIOWorker);
      int dop = Environment.ProcessorCount;
      // The pool's worker limit is capped at processors + 1 while the items run, and the previous
      // limit is restored after all workers finish.
      ThreadPool.SetMaxThreads(dop + 1, prevIOWorker);
      var status = new Status();
      dop = Environment.ProcessorCount;
      var errors = new ConcurrentBag<Exception>();
      for (int numWorker = 0; numWorker < dop; numWorker++)
      {
        ThreadPool.UnsafeQueueUserWorkItem((object state) =>
        {
          try
          {
            var workerId = (int)state;
            int i0 = (data.Count * (workerId + 0)) / dop;
            int i1 = (data.Count * (workerId + 1)) / dop;

            if (i0 is 0)
              i0 = 1;

            for (int i = i0; i < i1; ++i)
              rc[i] = function(data[i]);
          }
          catch (Exception e)
          {
            // A failing worker stops its own range, but the finally block still counts it as done,
            // so the wait below always ends.
            errors.Add(e);
          }
          finally
          {
            // Only the worker that brings Done up to dop pulses the waiting thread.
            if (Interlocked.Increment(ref status.Done) == dop)
            {
              lock (status)
                Monitor.Pulse(status);
            }
          }
        }, numWorker);
      }
      lock (status)
      {
        // The loop rechecks the count after each wake-up. If the last worker pulsed before Wait
        // began, the check already sees dop and no wait happens.
        while (Interlocked.CompareExchange(ref status.Done, 0, 0) != dop)
          Monitor.Wait(status);
      }
      ThreadPool.SetMaxThreads(prevWorker, prevIOWorker);
      if (errors.Count > 0)
        throw new AggregateException(
          $"In parallel threads, {errors.Count.ToString()} errors occurred. See the InnerExceptions property. First message is: '{errors.First().Message}'.",
          errors);
    }

    if (!flatten)
      return rc;

    var flat = new List<object>();
    for (int i = 0; i < rc.Length; ++i)
    {
      var o = rc[i];
      if (o is null)
        continue;

      if (o is not IEnumerable c)
      {
        flat.Add(o);
        continue;
      }

      foreach (var j in c)
        flat.Add(j);
    }
    return flat;
  }

  /// <summary>
  /// Simple custom class to ensure we resume the thread only once all workers are done
  /// </summary>
  private class Status
  {
    public volatile int Done;
  }
}
