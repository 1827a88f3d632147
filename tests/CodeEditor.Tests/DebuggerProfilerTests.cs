using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EtoHeadless;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Execution.Profiling.Measures;
using Rhino.Runtime.Code.Execution.Profiling.Queries;
using RhinoCodeEditor.Debugger;
using RhinoCodeEditor.Debugger.Commands;
using RhinoCodeEditor.Logger;
using RhinoCodeEditor.Profiler;
using RhinoCodeEditor.Themes;
using RhinoCodePlatform.Themes;
using RhinoRoslyn;
using Xunit;

namespace CodeEditor.Tests
{
  // The debugger (RCD), profiler (RCP) and log (RCL) windows on C# scripts of part 007's language.
  // The windows are single instances, so these tests share them and run one after another.
  [Collection("editor windows")]
  public class DebuggerProfilerTests
  {
    static readonly TelteRaCSharp s_csharp = new TelteRaCSharp();

    const string Script = "var total = 0;\nfor (var i = 1; i <= 3; i++)\n  total += i;\nConsole.WriteLine(total);\n";

    static Code CreateCode()
    {
      HeadlessPlatform.Initialize();
      ThemeRegistry.ActiveTheme ??= new Rhino3DTheme();
      var code = s_csharp.CreateCode();
      code.Text.Set("using System;\n" + Script);
      return code;
    }

    static void WaitFor(Func<bool> condition)
    {
      var until = DateTime.Now.AddSeconds(60);
      while (!condition() && DateTime.Now < until)
        Thread.Sleep(20);
      Assert.True(condition());
    }

    // Debugging through the debugger window: the run pauses at the breakpoint (line 4) with the
    // loop's variables on view, a step over pauses at the next line, continue runs to the end.
    [Fact]
    public void DebuggerPausesAtBreakpointStepsAndContinues()
    {
      var code = CreateCode();
      code.DebugControls.Breakpoints.ReplaceReferences(code, new[] { new CodeReferenceBreakpoint(code, 4, true) });
      RCD.Attach(code);
      RCD.Open(null);

      var output = new MemoryStream();
      var run = Task.Run(() => code.Debug(new DebugContext { OutputStream = output }));

      WaitFor(() => RCD.State == RCDState.Paused);
      var frame = code.DebugControls.Results.CurrentThread.CurrentFrame;
      Assert.Equal(4, frame.LineNumber);
      Assert.Contains(frame.Variables, v => v.Name == "i" && Equals(v.Value, 1));

      RCD.Execute<DebugStepOverCommand>();
      WaitFor(() => RCD.State == RCDState.Paused && code.DebugControls.Results.CurrentThread.CurrentFrame.LineNumber != 4);
      Assert.Equal(3, code.DebugControls.Results.CurrentThread.CurrentFrame.LineNumber);

      code.DebugControls.Breakpoints.Clear();
      RCD.Execute<DebugContinueCommand>();
      run.Wait(TimeSpan.FromSeconds(60));

      Assert.Equal(RCDState.Stopped, RCD.State);
      Assert.Equal("6", System.Text.Encoding.UTF8.GetString(output.ToArray()).Trim());
      RCD.Detach(code);
    }

    // The stop command ends a paused run with the runtime's stop exception.
    [Fact]
    public void DebuggerStopEndsPausedRun()
    {
      var code = CreateCode();
      code.DebugControls.Breakpoints.ReplaceReferences(code, new[] { new CodeReferenceBreakpoint(code, 3, true) });
      RCD.Attach(code);
      var run = Task.Run(() => code.Debug(new DebugContext { OutputStream = new MemoryStream() }));

      WaitFor(() => RCD.State == RCDState.Paused);
      RCD.Execute<DebugStopCommand>();

      var error = Assert.ThrowsAny<Exception>(() => run.Wait(TimeSpan.FromSeconds(60)));
      Assert.Contains("Debugging stopped", error.ToString());
      Assert.Equal(RCDState.Stopped, RCD.State);
      RCD.Detach(code);
    }

    // Detaching a code whose debug run is connected but running (not paused) stops its controls,
    // so the window goes back to Stopped.
    [Fact]
    public void DetachingARunningCodeStopsTheDebugger()
    {
      var code = CreateCode();
      code.Text.Set("using System;\nSystem.Threading.Thread.Sleep(2000);\n" + Script);
      RCD.Attach(code);
      var run = Task.Run(() => code.Debug(new DebugContext { OutputStream = new MemoryStream() }));

      WaitFor(() => RCD.State == RCDState.Started);
      RCD.Detach(code);

      Assert.Equal(RCDState.Stopped, RCD.State);
      try { run.Wait(TimeSpan.FromSeconds(60)); } catch (AggregateException) { }
    }

    // Profiling a run: the profiler window's tray lists a view for each query, and the queries'
    // results hold the run's time-stamped entries, the loop line reached three times.
    [Fact]
    public void ProfilerListsRunResults()
    {
      var code = CreateCode();
      code.Profiler = RCP.CreateProfiler();
      RCP.Attach(code);
      code.Profiler.Queries.Add(new CodeCoverageQuery());

      code.Profile(new ProfileContext { OutputStream = new MemoryStream() });

      Assert.Equal(1, code.Profiler.Results.GetRunCount());
      var coverage = code.Profiler.Queries.OfType<CodeCoverageQuery>().Single().Result;
      var lines = coverage.Filter(TraceEventFilter.Line).Select(e => e.GetValue<SourceLine>().Value).ToArray();
      Assert.Equal(3, lines.Count(l => l == 4));
      var duration = coverage.GetMeasure<TimeStampMeasure>().ComputeRangeByContext(coverage);
      Assert.True(duration.Max > TimeStamp.Zero);
      RCP.Detach(code);
    }

    // The log window opens with the content it is given.
    [Fact]
    public void LogWindowShowsContent()
    {
      CreateCode();
      RCL.Open(null, "> C# Generated assemblies");

      var log = Eto.Forms.Application.Instance.Windows.OfType<RCL>().Single();
      Assert.Contains("C# Generated assemblies", log.Console.Text);
    }
  }
}
