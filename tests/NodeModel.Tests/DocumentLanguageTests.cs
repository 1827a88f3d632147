/*
 * Runs a node-editor document as a code object. Twice is a test component that doubles its input.
 * TwiceDocument serializes a document whose RH_IN group marks the number x and whose RH_OUT group
 * marks Twice. The test loads that text into a code of the grasshopper language, sets x in a run
 * context, runs it and reads y back. The constructor starts the headless UI platform and scripting
 * before any of this.
 */
using System;
using EtoHeadless;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using RhinoCodePlatform.Rhino3D;
using RhinoCodePlatform.Rhino3D.Languages.GH1;
using Xunit;

namespace NodeModel.Tests
{
  /// <summary> A component of the test documents: y = 2 n. </summary>
  public class Twice : GH_Component
  {
    public Twice() : base("Twice", "Twice", "Doubles a number", "Maths", "Test") { }

    public override Guid ComponentGuid => new Guid("6a1f3c52-0b7e-4d1c-9a55-2f3c1d7e8b90");

    protected override void RegisterInputParams(GH_InputParamManager pManager) => pManager.AddParameter(new Param_Number(), "Number", "n", "", GH_ParamAccess.item);

    protected override void RegisterOutputParams(GH_OutputParamManager pManager) => pManager.AddParameter(new Param_Number(), "Result", "y", "", GH_ParamAccess.item);

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      double n = 0;
      // GetData returns false when no value arrives, and then no output is set.
      if (DA.GetData(0, ref n))
        DA.SetData(0, 2 * n);
    }
  }

  public class DocumentLanguageTests
  {
    public DocumentLanguageTests()
    {
      HeadlessPlatform.Initialize();
      Registrar.StartScripting(true);
    }

    /// <summary> The archive text of a document: a number x in an RH_IN group wired into Twice, whose outputs an RH_OUT group marks. </summary>
    static string TwiceDocument()
    {
      var doc = new GH_Document();
      var x = new Param_Number { NickName = "x" };
      var twice = new Twice();
      ((Param_Number)twice.Params.Input[0]).AddSource(x);
      var inputs = new GH_Group { NickName = "RH_IN" };
      inputs.AddObject(x.InstanceGuid);
      var outputs = new GH_Group { NickName = "RH_OUT" };
      outputs.AddObject(twice.InstanceGuid);
      foreach (var obj in new IGH_DocumentObject[] { x, twice, inputs, outputs })
        doc.AddObject(obj, false);
      var archive = new GH_Archive();
      // The document is stored under the "Definition" chunk and written out as XML text, which
      // becomes the code's text.
      archive.AppendObject(doc, "Definition");
      return archive.Serialize_Xml();
    }

    [Theory]
    [InlineData(false, 21.0)]
    [InlineData(true, 21.0)]
    public void ADocumentRunsAsCodeWithItsGroupInputsAndOutputs(bool asStructs, double x)
    {
      var code = RhinoCode.Languages.QueryLatest(new LanguageSpec("*.gh1.grasshopper")).CreateCode();
      code.Text.Set(TwiceDocument());
      var context = new RunContext();
      // This option chooses how inputs are handed over. When false, x is passed as a plain double;
      // when true, it is passed as a data tree holding x on path {0}.
      context.Options["grasshopper.inputs.marshaller.asStructs"] = asStructs;
      if (asStructs)
      {
        var tree = new GH_Structure<GH_Number>();
        tree.AppendRange(new[] { new GH_Number(x) }, new GH_Path(0));
        context.Inputs.Set("x", tree);
      }
      else
        context.Inputs.Set("x", x);

      code.Run(context);

      // The output comes back as a data tree. With x = 21, path {0} must hold exactly one
      // GH_Number, 42.
      var y = Assert.IsAssignableFrom<IGH_Structure>(context.Outputs.Get("y"));
      Assert.Equal(2 * x, Assert.IsType<GH_Number>(Assert.Single(y.get_Branch(new GH_Path(0)))).Value);
    }
  }
}
