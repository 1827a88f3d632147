/*
 * Starts the host program once for the class, then checks the Python 3 language that the plug-in
 * registers. It covers the templates, running a script with inputs, outputs and captured printing,
 * the line number of a script error, the coercion of number sequences to points, and the
 * escape-key flag. The collection attribute puts these tests in one xUnit collection, whose tests
 * do not run in parallel with each other.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Rhino;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using RhinoCPython;
using Xunit;

namespace PythonLanguages.Tests
{
  [Collection("start program")]
  public class CPythonTests
  {
    static CPythonTests() => StartProgram.Start();

    /// <summary>
    /// Looks up the latest registered language matching this spec each time the property is read.
    /// </summary>
    static ILanguage Python3 => RhinoCode.Languages.QueryLatest(new LanguageSpec("teltera.pythonnet.python"));

    [Fact]
    public void ThePlugInRegistersPython3WithItsTemplatesAndRunsAScript()
    {
      var language = Python3;
      Assert.True(language.Status.IsReady, language.Status.Error?.Message);
      Assert.Equal(new[] { "Example 1.py", "Example 2.py", "Example 3 (Async).py" }, language.Templates.Keys.ToArray());

      var code = language.CreateCode();
      // With a = 14 the script prints "sum 15". b is 14 * 3 = 42 only when scriptcontext.doc is
      // set, otherwise 0, so the assertion below also shows that a document is present.
      code.Text.Set("import scriptcontext\nprint('sum', a + 1)\nb = a * 3 if scriptcontext.doc is not None else 0\n");
      code.Inputs.Add(new Param("a", typeof(int)));
      code.Outputs.Add(new Param("b", typeof(int)));
      var output = new MemoryStream();
      var context = new RunContext { OutputStream = output };
      context.Inputs.Set("a", 14);
      code.Run(context);

      Assert.Equal(42, context.Outputs.Get("b"));
      // print ends its line with "\n" only, and the stream holds UTF-8 text.
      Assert.Equal("sum 15\n", Encoding.UTF8.GetString(output.ToArray()));
    }

    [Fact]
    public void AScriptErrorNamesItsLine()
    {
      var code = Python3.CreateCode();
      code.Text.Set("b = 1\nb = undefined_name\n");

      var e = Assert.Throws<ExecuteException>(() => code.Run(new RunContext()));

      Assert.Equal(2, e.Position.LineNumber);
    }

    /// <summary>
    /// Two or three items that convert to numbers make a point, with z set to 0 for two items; the
    /// string "2.5" is parsed as well. One item, four items, a non-numeric item, a string or a lone
    /// number all give null.
    /// </summary>
    public static TheoryData<object, Point3d?> Points => new TheoryData<object, Point3d?>
    {
      { new object[] { 1, 2 }, new Point3d(1, 2, 0) },
      { new object[] { 1.5, "2.5", 3f }, new Point3d(1.5, 2.5, 3) },
      { new object[] { 1 }, null },
      { new object[] { 1, 2, 3, 4 }, null },
      { new object[] { 1, "x" }, null },
      { "123", null },
      { 5, null },
    };

    [Theory]
    [MemberData(nameof(Points))]
    public void EnumerablesOfTwoOrThreeNumbersArePoints(object value, Point3d? point)
    {
      Assert.Equal(point, (Point3d?)RhinoCPython.Host.Coerce3dPointFromEnumerables(value));
    }

    /// <summary>
    /// Invokes the nonpublic static escape handler through reflection, the way a key press would.
    /// </summary>
    static void PressEscape() =>
      typeof(RhinoApp).GetMethod("OnEscapeKeyPressed", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);

    [Fact]
    public void EscapeIsReportedOnceWhenResetAndNotWhenAPromptTakesIt()
    {
      // Reading with reset first clears any escape left over from earlier tests.
      RhinoCPython.Host.EscapePressed(true);

      PressEscape();
      // After one press, a read without reset reports it and keeps it. A read with reset reports
      // it and clears it, so the next read gives false.
      Assert.True(RhinoCPython.Host.EscapePressed(false));
      Assert.True(RhinoCPython.Host.EscapePressed(true));
      Assert.False(RhinoCPython.Host.EscapePressed(false));

      var stdin = Console.In;
      // Feeds an escape character and a newline to the console so that the prompt reads the
      // escape. The flag staying false afterwards shows that the prompt took the escape for
      // itself.
      Console.SetIn(new StringReader("\u001b\n"));
      try
      {
        new GetOption().Get();
      }
      finally
      {
        Console.SetIn(stdin);
      }
      Assert.False(RhinoCPython.Host.EscapePressed(false));
    }
  }
}
