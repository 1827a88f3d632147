/*
 * Compiles and runs C# scripts through Language.CSharp and checks what a caller can observe:
 * console text captured from the context's output stream, output parameter values, compiler
 * diagnostics mapped back to the script's own lines, debug frames with variable values, and exit
 * codes from Environment.Exit. CreateCode builds a script from text, Run executes it and returns
 * what it printed, and each test asserts on the code object or the context.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using RhinoRoslyn;
using Xunit;

namespace Roslyn.Tests
{
  public class CSharpScriptTests
  {
    static TelteRaCSharpCode CreateCode(string text)
    {
      var code = Language.CSharp.CreateCode();
      code.Text.Set(text);
      return code;
    }

    static string Run(TelteRaCSharpCode code, RunContext context)
    {
      // The output stream is assigned before running so console writes land in memory, and a
      // DebugContext takes the Debug path; exceptions from the script pass straight to the caller,
      // which the throwing tests rely on.
      using (var output = new MemoryStream())
      {
        context.OutputStream = output;
        if (context is DebugContext debug)
          code.Debug(debug);
        else
          code.Run(context);
        return Encoding.UTF8.GetString(output.ToArray());
      }
    }

    [Fact]
    public void RunsScriptWithInputOutputAndConsole()
    {
      var code = CreateCode("using System;\nvar twice = x * 2;\nConsole.WriteLine($\"twice {twice}\");\ny = twice + 1;\n");
      code.Inputs.Add(new Param("x", typeof(int)));
      code.Outputs.Add(new Param("y", typeof(int)));
      var context = new RunContext();
      context.Inputs.Set("x", 20);

      // With x = 20, twice is 40, so the script prints "twice 40" and sets y to 41.
      var output = Run(code, context);

      Assert.Equal("twice 40", output.Trim());
      Assert.Equal(41, context.Outputs.Get<int>("y"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ErrorScriptGivesDiagnosticsOnTheUsersLines(bool debug)
    {
      var code = CreateCode("using System;\n\nvar a = 1;\nint b = \"text\";\nConsole.WriteLine(a);\n");

      var error = Assert.Throws<ExecuteException>(() => Run(code, debug ? new DebugContext() : new RunContext()));

      Assert.Equal(4, error.Position.LineNumber);
      var diagnostic = Assert.Single(((CompileException)error.InnerException).Diagnosis, d => d.Severity == DiagnosticSeverity.Error);
      Assert.Equal("CS0029", diagnostic.Id);
      Assert.Equal(4, diagnostic.Reference.Position.LineNumber);
    }

    [Fact]
    public void DebugBuildRunsWithTracing()
    {
      var code = CreateCode("using System;\nvar total = 0;\nfor (var i = 1; i <= 3; i++)\n  total += i;\nConsole.WriteLine(total);\n");

      var output = Run(code, new DebugContext());

      Assert.Equal("6", output.Trim());
      var frames = ((DebugControls)code.DebugControls).Frames;
      Assert.Contains(frames, f => f.LineNumber == 5 && f.Variables.Contains(("total", (object)6)));
    }

    [Fact]
    public void DebugBuildRunsADoLoopWhoseConditionDeclaresAPatternVariable()
    {
      // The pattern variable l is declared inside the do-while condition, and the debug build must
      // still compile and count total up to 3.
      var code = CreateCode("using System;\nobject limit = 3;\nvar total = 0;\ndo\n  total++;\nwhile (limit is int l && total < l);\nConsole.WriteLine(total);\n");

      var output = Run(code, new DebugContext());

      Assert.Equal("3", output.Trim());
    }

    [Theory]
    [InlineData("Environment.Exit(3);", 3)]
    [InlineData("if (x > 1)\n  Environment.Exit(x);\nConsole.WriteLine(\"not reached\");", 7)]
    public void EnvironmentExitEndsTheScriptWithItsCode(string statements, int exitCode)
    {
      var code = CreateCode("using System;\n" + statements + "\n");
      code.Inputs.Add(new Param("x", typeof(int)));
      var context = new RunContext();
      context.Inputs.Set("x", 7);

      // In the second case x = 7 passes the check, so the script exits with 7 and the WriteLine
      // never runs.
      var exit = Assert.Throws<ExitException>(() => Run(code, context));

      Assert.Equal(exitCode, exit.ExitCode);
      Assert.True(code.TryGetLastExitCode(out var last));
      Assert.Equal(exitCode, last);
    }
  }
}
