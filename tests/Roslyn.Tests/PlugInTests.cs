/*
 * Starts the host program, finds the C# language that the plug-in registers and checks its three
 * template names. It then runs the first template, which must print one partition-count line and
 * add exactly one object to the active document.
 */
using System.IO;
using System.Linq;
using System.Text;
using Rhino;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using RhinoRoslyn;
using Xunit;

namespace Roslyn.Tests
{
  public class PlugInTests
  {
    [Fact]
    public void ThePlugInRegistersCSharpWithItsTemplatesAndTheMeshTemplateRuns()
    {
      Host.Program.Start();

      var language = RhinoCode.Languages.QueryLatest(new LanguageSpec("teltera.roslyn.csharp"));
      Assert.IsType<TelteRaCSharp>(language);
      Assert.Equal(new[] { "Example 1.cs", "Example 2.cs", "Example 3 (Async).cs" }, language.Templates.Keys.ToArray());

      var code = language.CreateCode();
      code.Text.Set(language.Templates["Example 1.cs"]);
      var output = new MemoryStream();
      // The count is taken before the run, so the check holds whatever objects the document
      // already has.
      int objects = RhinoDoc.ActiveDoc.Objects.Count;
      code.Run(new RunContext { OutputStream = output });

      Assert.Equal("PartitionCount: 1", Encoding.UTF8.GetString(output.ToArray()).Trim());
      Assert.Equal(objects + 1, RhinoDoc.ActiveDoc.Objects.Count);
    }
  }
}
