// Stands in for the scripting runtime's progress reporter of a run context: it hears the package restore and build steps of a run.
using System;

namespace Rhino.Runtime.Code.Execution
{
  public abstract class ContextProgressReporter : IProgress<ProgressReport>
  {
    public abstract void Report(ProgressReport report);

    /// <summary>A step with nothing to say (no message) that does not end the work.</summary>
    protected static bool IsSilent(ProgressReport report) => !report.IsComplete && string.IsNullOrWhiteSpace(report.Message);
  }
}
