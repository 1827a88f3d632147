/*
 * Applies a function to every item of a list and returns the results in input order, optionally
 * flattened by one level. Item 0 is evaluated on the calling thread, and the remaining items are
 * split into contiguous ranges, one per processor, that run concurrently. RunOld uses Parallel.For
 * for this. Run queues thread-pool work items, waits on a shared Status counter and rethrows any
 * worker failures as one AggregateException.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace RhinoCodePlatform.Rhino3D.Languages
{
  public static class Grasshopper1ScriptHelpers
  {
    public static IEnumerable<object> RunOld(System.Func<object, object> function, IList<object> data, bool flatten)
    {
      // Null or empty input yields null, not an empty sequence.
      if (data == null || data.Count < 1)
        return null;

      var rc = new object[data.Count];
      // Item 0 runs here first, so an exception from it propagates directly, and a one-item list
      // never goes parallel.
      rc[0] = function(data[0]);

      if (data.Count > 1)
      {
        int piecesOfWork = System.Environment.ProcessorCount;
        System.Threading.Tasks.Parallel.For(0, piecesOfWork, workerId =>
        {
          // Ranges come from integer division: with 10 items and 4 processors the workers get
          // [1,2), [2,5), [5,7) and [7,10). Each end equals the next start, so every item from 1
          // to Count-1 is computed exactly once.
          int start = data.Count * workerId / piecesOfWork;
          if (start == 0)
            start = 1;
          var end = (data.Count * (workerId + 1)) / piecesOfWork;
          for (int i = start; i < end; i++)
          {
            rc[i] = function(data[i]);
          }
        });
      }

      if (!flatten)
        return rc;

      var list = new List<object>();
      for (int i = 0; i < rc.Length; ++i)
      {
        object item = rc[i];

        // Flattening drops null results and expands any IEnumerable result by one level; other
        // results are added as they are.
        if (item == null)
          continue;

        if (!(item is IEnumerable enumerable))
        {
          list.Add(item); // single item

          continue;
        }
        
        foreach (object inner in enumerable) // multiple items
        {
          list.Add(inner);
        }
      }

      return list;
    }

    public static IEnumerable<object> Run(System.Func<object, object> function, IList<object> data, bool flatten)
    {
      if (data == null || data.Count < 1)
        return null;

      var rc = new object[data.Count];
      rc[0] = function(data[0]);

      if (data.Count > 1)
      {
        System.Threading.ThreadPool.GetMaxThreads(out int workerThreads, out int completionPortThreads);
        // The pool's maximum worker count is capped at one more than the processor count for this
        // run and restored once every worker has finished.
        System.Threading.ThreadPool.SetMaxThreads(System.Environment.ProcessorCount + 1, completionPortThreads);

        var status = new Status();
        var piecesOfWork = System.Environment.ProcessorCount;
        var errors = new ConcurrentBag<System.Exception>();

        for (int workerId = 0; workerId < piecesOfWork; workerId++)
        {
          System.Threading.ThreadPool.UnsafeQueueUserWorkItem(state =>
          {
            try
            {
              int wId = (int)state;
              int start = data.Count * wId / piecesOfWork;
              var end = (data.Count * (wId + 1)) / piecesOfWork;
              if (start == 0)
                start = 1;
              for (int i = start; i < end; i++)
              {
                rc[i] = function(data[i]);
              }
            }
            catch (System.Exception ex)
            {
              errors.Add(ex);
            }
            finally
            {
              // Each worker counts itself done in finally, even after an exception. Only the last
              // one pulses, and it does so under the lock.
              if (Interlocked.Increment(ref status.Done) == piecesOfWork)
              {
                lock (status)
                  Monitor.Pulse(status);
              }
            }
          }, workerId);
        }
        lock (status)
        {
          // The count is checked under the same lock before each wait, so a pulse sent before this
          // thread took the lock is not needed.
          while (Interlocked.CompareExchange(ref status.Done, 0, 0) != piecesOfWork)
          {
            Monitor.Wait(status);
          }
        }
        // Set the number of available threads back to what it originally was
        System.Threading.ThreadPool.SetMaxThreads(workerThreads, completionPortThreads);

        if (errors.Count > 0)
        {
          throw new System.AggregateException($"In parallel threads, {errors.Count} errors occurred. See the InnerExceptions property. First message is: '{errors.First().Message}'.", errors);
        }
      }

      if (!flatten)
        return rc;

      var list = new List<object>();
      for (int i = 0; i < rc.Length; ++i)
      {
        object item = rc[i];

        if (item == null)
          continue;

        if (!(item is IEnumerable enumerable))
        {
          list.Add(item); // single item
          continue;
        }

        foreach (object inner in enumerable) // multiple items
        {
          list.Add(inner);
        }
      }

      return list;
    }

    /// <summary>
    /// Holds the finished-worker count and also serves as the monitor object the caller waits on.
    /// </summary>
    private class Status
    {
      public volatile int Done = 0;
    }
  }
}
