/*
 * Checks rules of the script components: CRLF-only line splitting, escaping of keyword parameter
 * names in each language, and the RunScript signature made for editing. It also covers which
 * Roslyn diagnostics are ignored, how the out parameter is detected, and how ScriptSource
 * serializes and sorts.
 */
using System.IO;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;
using Microsoft.CodeAnalysis;
using Xunit;

namespace ScriptComponents.Tests
{
  public class RuleTests
  {
    /// <summary>
    /// Only "\r\n" breaks a line, so a trailing CRLF gives an empty last line. Empty text gives one
    /// empty line, and a lone "\n" or "\r" stays in the line.
    /// </summary>
    [Theory]
    [InlineData("a\r\nb", new[] { "a", "b" })]
    [InlineData("a\r\n", new[] { "a", "" })]
    [InlineData("", new[] { "" })]
    [InlineData("a\nb\rc", new[] { "a\nb\rc" })]
    public void SplitWithCRLFBreaksOnlyAtCRLF(string text, string[] lines)
    {
      Assert.Equal(lines, text.SplitWithCRLF());
    }

    /// <summary>
    /// The keyword check ignores case, so "STRING" is escaped for C#. "Next" is only a VB keyword
    /// and stays unchanged in C#, and VB escapes with brackets.
    /// </summary>
    [Theory]
    [InlineData("class", "@class", "[class]")]
    [InlineData("Next", "Next", "[Next]")]
    [InlineData("STRING", "@STRING", "[STRING]")]
    [InlineData("x", "x", "x")]
    public void KeywordNamesAreMungedCaseInsensitively(string name, string csharp, string vb)
    {
      Assert.Equal(csharp, Component_CSNET_Script.MungeParameterName(name));
      Assert.Equal(vb, Component_VBNET_Script.MungeParameterName(name));
    }

    /// <summary>
    /// Exposes the protected CreateSourceForEdit for the current script source.
    /// </summary>
    class VbSource : Component_VBNET_Script
    {
      public string Edit() => CreateSourceForEdit(ScriptSource);
    }

    class CsSource : Component_CSNET_Script
    {
      public string Edit() => CreateSourceForEdit(ScriptSource);
    }

    /// <summary>
    /// Renames input 0 to the VB keyword Next, makes input 1 a list of doubles and appends a tree
    /// input named t.
    /// </summary>
    static void ShapeInputs(GH_Component component)
    {
      var y = (Param_ScriptVariable)component.Params.Input[1];
      y.Access = GH_ParamAccess.list;
      y.TypeHint = new GH_DoubleHint_CS();
      component.Params.Input[0].NickName = "Next";
      var tree = new Param_ScriptVariable { NickName = "t", Access = GH_ParamAccess.tree };
      component.Params.RegisterInputParam(tree);
    }

    [Fact]
    public void TheParameterBlockFollowsAccessHintsAndKeywordsAndSkipsTheOutParameter()
    {
      var vb = new VbSource();
      ShapeInputs(vb);
      var cs = new CsSource();
      ShapeInputs(cs);

      // List access gives a typed List, tree access a DataTree of object, and the bracketed [Next]
      // appears only in VB. A is the only output passed by reference, so the out parameter is not
      // in the signature.
      Assert.Contains("Private Sub RunScript(ByVal [Next] As Object, ByVal y As List(Of double), ByVal t As DataTree(Of Object), ByRef A As Object)", vb.Edit());
      Assert.Contains("private void RunScript(object Next, List<double> y, DataTree<object> t, ref object A)", cs.Edit());
    }

    [Theory]
    [InlineData(DiagnosticSeverity.Error, false)]
    [InlineData(DiagnosticSeverity.Warning, true)]
    public void IgnoreWarningNeverIgnoresErrors(DiagnosticSeverity severity, bool ignored)
    {
      // The diagnostic id is the same in both cases, so only the severity decides whether it is
      // ignored.
      var descriptor = new DiagnosticDescriptor("CS1702", "title", "message", "category", severity, true);

      Assert.Equal(ignored, Component_AbstractScript_Roslyn.IgnoreWarning(Diagnostic.Create(descriptor, Location.None)));
    }

    [Fact]
    public void OnlyATextParameterAtOutputZeroIsTheOutParameter()
    {
      // A new component has a text out parameter at output 0. After it is removed, output 0 is a
      // generic object parameter and no longer counts.
      var component = new Component_VBNET_Script();
      Assert.True(component.HasOutParameter);

      component.Params.UnregisterOutputParameter(component.Params.Output[0], true);

      Assert.False(component.HasOutParameter);
      Assert.IsType<Param_GenericObject>(component.Params.Output[0]);
    }

    [Fact]
    public void AScriptSourceReadsBackWhatItWrote()
    {
      var source = new ScriptSource { UsingCode = "using X;", ScriptCode = "A = 1;", AdditionalCode = "int f;", CustomUsing = true };
      source.References.Add(Path.GetTempFileName());
      var archive = new GH_Archive();
      source.Write(archive.CreateTopLevelNode("Script"));
      var read = new GH_Archive();
      // Goes through serialized XML text, so the read covers the full write-and-parse path.
      read.Deserialize_Xml(archive.Serialize_Xml());

      var copy = new ScriptSource();
      copy.Read(read.GetRootNode);

      Assert.Equal(new[] { source.UsingCode, source.ScriptCode, source.AdditionalCode }, new[] { copy.UsingCode, copy.ScriptCode, copy.AdditionalCode });
      Assert.Equal(source.References, copy.References);
      Assert.True(copy.CustomUsing);
    }

    /// <summary>
    /// Sorts by ScriptCode, with empty code after any code. A lone space compares equal to empty
    /// code, so whitespace-only code counts as none.
    /// </summary>
    [Theory]
    [InlineData("a", "", -1)]
    [InlineData("", "a", 1)]
    [InlineData("a", "b", -1)]
    [InlineData("b", "a", 1)]
    [InlineData(" ", "", 0)]
    public void ScriptSourcesSortByTheirScriptCodeWithCodeBeforeNone(string left, string right, int sign)
    {
      var a = new ScriptSource { ScriptCode = left };
      var b = new ScriptSource { ScriptCode = right };

      Assert.Equal(sign, System.Math.Sign(a.CompareTo(b)));
    }
  }
}
