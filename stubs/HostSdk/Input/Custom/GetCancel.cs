// Stands in for the host SDK's Rhino.Input.Custom.GetCancel: waits for background work, with a token that cancels it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Rhino.Commands;

namespace Rhino.Input.Custom
{
  public class GetCancel : GetBaseClass
  {
    readonly CancellationTokenSource m_source = new CancellationTokenSource();

    public bool ProgressReporting { get; set; } = true;

    /// <summary>The token the waited-for work watches; it is cancelled when the user cancels.</summary>
    public CancellationToken Token { get { return m_source.Token; } }

    public Result Wait(Task task, RhinoDoc doc)
    {
      return WaitAll(new[] { task }, doc);
    }

    /// <summary>Waits until every task has ended; Cancel when the token was cancelled, else Success.</summary>
    public Result WaitAll(IEnumerable<Task> tasks, RhinoDoc doc)
    {
      RhinoApp.SetCommandPrompt(PromptText());
      try
      {
        Task.WaitAll(tasks.ToArray());
      }
      catch (AggregateException)
      {
        // A faulted or cancelled task is reported by its status.
      }
      m_result = m_source.IsCancellationRequested ? Result.Cancel : Result.Success;
      return m_result;
    }
  }
}
