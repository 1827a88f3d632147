/*
 * Builds VB.NET source for a Grasshopper script component and compiles it with Roslyn. Resource
 * templates are filled by string replacement: CreateSourceForEdit makes the text shown in the
 * editor, and CreateSourceForCompile also inserts input assignments, output declarations,
 * invocation arguments and output assignments. The CodeBlock_ helpers walk Params.Input from zero
 * and Params.Output from FirstOutputIndex in the same order. This keeps the declared RunScript
 * parameters, the invocation arguments and the indices written into templates aligned by position.
 * Every generated name passes through MungeParameterName, which escapes VB keywords using one
 * lazily built static keyword table.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Drawing;
using System.Reflection;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;
using Grasshopper.Kernel.Special;
using Grasshopper.GUI.HTML;
using Grasshopper.GUI.Script;

using Rhino;
using Rhino.Geometry;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.VisualBasic;


namespace ScriptComponents
{
  public class Component_VBNET_Script : Component_AbstractScript_Roslyn
  {
    /// <summary>
    /// Maps each keyword in upper-invariant form to its listed spelling; null until the first
    /// MungeParameterName call fills it, then shared by all instances.
    /// </summary>
    static SortedDictionary<string, string> m_keywords;


    public override GH_Exposure Exposure { get; } = GH_Exposure.secondary;
    public Component_VBNET_Script() : base("VB Script", "VB", "A VB.NET scriptable component")
    { }


    /// <summary>
    /// Builds a fresh list on every read; the list order is the order in which hints are offered,
    /// and GH_HintSeparator entries only group them. Boolean, integer, double and string use the
    /// _VB hint variants.
    /// </summary>
    protected override List<IGH_TypeHint> AvailableTypeHints
    {
      get
      {
        return new List<IGH_TypeHint>
        {
          // empty
          new GH_NullHint(),
          new GH_HintSeparator(),
          // boolean
          new GH_BooleanHint_VB(),
          new GH_IntegerHint_VB(),
          new GH_DoubleHint_VB(),
          new GH_ComplexHint(),
          new GH_StringHint_VB(),
          new GH_DateTimeHint(),
          new GH_ColorHint(),
          new GH_GuidHint(),
          new GH_HintSeparator(),
          // primitives
          new GH_Point3dHint(),
          new GH_Vector3dHint(),
          new GH_PlaneHint(),
          new GH_IntervalHint(),
          new GH_UVIntervalHint(),
          new GH_Rectangle3dHint(),
          new GH_BoxHint(),
          new GH_TransformHint(),
          new GH_HintSeparator(),
          // curves
          new GH_LineHint(),
          new GH_CircleHint(),
          new GH_ArcHint(),
          new GH_PolylineHint(),
          new GH_CurveHint(),
          // surfaces
          new GH_SurfaceHint(),
          new GH_BrepHint(),
          new GH_ExtrusionHint(),
          new GH_SubDHint(),
          new GH_MeshHint(),
          new GH_PointCloudHint(),
          new GH_GeometryBaseHint(),
          new GH_HintSeparator(),
          // annotations
          new GH_HatchHint(),
          new GH_TextDotHint(),
          new GH_TextEntityHint(),
          new GH_LeaderHint(),
          new GH_DimensionHint(),
          new GH_AnnotationBaseHint()
        };
      }
    }

    /// <summary>
    /// Fills the edit template with only the imports, the RunScript parameter list, the script code
    /// and the additional code, leaving out the generated glue. Throws ArgumentNullException for a
    /// null source.
    /// </summary>
    protected override string CreateSourceForEdit(ScriptSource code)
    {
      if (code == null) throw new ArgumentNullException(nameof(code));

      string source = Resources.VB_Edit_Template;
      source = source.Replace(TagCustomUsingContent, CodeBlock_Imports(code));
      source = source.Replace(TagRunScriptArguments, CodeBlock_Parameters());
      source = source.Replace(TagRunScriptContent, code.ScriptCode);
      source = source.Replace(TagAdditionalContent, code.AdditionalCode);

      logger?.Invoke("sourceForEdit: " + Environment.NewLine + source);
      return source;
    }
    /// <summary>
    /// Start and end markers are replaced with empty strings so only their content remains; then
    /// the generated input assignments, output declarations, invocation arguments and output
    /// assignments are inserted. The source is the fourth tuple item, and the first three are
    /// always -1 here.
    /// </summary>
    protected override Tuple<int, int, int, string> CreateSourceForCompile(ScriptSource code)
    {
      if (code == null) throw new ArgumentNullException(nameof(code));

      string source = Resources.VB_Script_Template;
      source = source.Replace(TagCustomUsingContent, CodeBlock_Imports(code));
      source = source.Replace(TagRunScriptArguments, CodeBlock_Parameters());
      source = source.Replace(TagRunScriptStart, string.Empty);
      source = source.Replace(TagRunScriptContent, code.ScriptCode);
      source = source.Replace(TagRunScriptEnd, string.Empty);
      source = source.Replace(TagAdditionalStart, string.Empty);
      source = source.Replace(TagAdditionalContent, code.AdditionalCode);
      source = source.Replace(TagAssignInputs, CodeBlock_InputParameterAssignment());
      source = source.Replace(TagDeclareOutputs, CodeBlock_OutputParameterDeclarations());
      source = source.Replace(TagInvokeArguments, CodeBlock_ParameterSignature());
      source = source.Replace(TagAssignOutputs, CodeBlock_ParameterAssignment());
      source = source.Replace(TagAdditionalEnd, string.Empty);
      source = source.Replace(TagInvokeScriptStart, string.Empty);
      source = source.Replace(TagInvokeScriptEnd, string.Empty);

      logger?.Invoke("VB sourceForCompile: " + Environment.NewLine + source);

      return Tuple.Create(-1, -1, -1, source);
    }
    /// <summary>
    /// Parses the filled template as one syntax tree and returns an unemitted compilation.
    /// embedVbCoreRuntime embeds the VB core runtime into the library, so no separate
    /// Microsoft.VisualBasic reference is needed.
    /// </summary>
    protected override Microsoft.CodeAnalysis.Compilation CompileSource(String assemblyName, String source)
    {
      var parsed = VisualBasicSyntaxTree.ParseText(source);
      var options = new VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary, scriptClassName: "Script", embedVbCoreRuntime: true);
      var refs = GetReferences();

      return VisualBasicCompilation.Create(assemblyName, new[] { parsed }, refs, options);
    }

    private string CodeBlock_Imports(ScriptSource script)
    {
      if (script == null) throw new ArgumentNullException(nameof(script));

      // With custom imports on, the user's text is returned verbatim and the reference assemblies
      // below are not scanned.
      if (script.CustomUsing) return script.UsingCode;

      var importBlock = new StringBuilder();
      importBlock.AppendLine("Imports System.IO");
      importBlock.AppendLine("Imports System.Linq");
      importBlock.AppendLine("Imports System.Data");
      importBlock.AppendLine("Imports System.Drawing");
      importBlock.AppendLine("Imports System.Reflection");
      importBlock.AppendLine("Imports System.Windows.Forms");
      importBlock.AppendLine("Imports System.Xml");
      importBlock.AppendLine("Imports System.Xml.Linq");
      importBlock.AppendLine("Imports System.Runtime.InteropServices");
      importBlock.AppendLine();
      importBlock.AppendLine("Imports Rhino.DocObjects");
      importBlock.AppendLine("Imports Rhino.Collections");
      importBlock.AppendLine("Imports GH_IO");
      // Append, not AppendLine: with no references the block ends here without a trailing newline,
      // otherwise the next line break puts the reference imports on their own lines.
      importBlock.Append("Imports GH_IO.Serialization");

      // Add Import References
      if (script.References == null) return importBlock.ToString();
      if (script.References.Count == 0) return importBlock.ToString();
      else importBlock.AppendLine(); // start reference DLL's on a new line.

      // Each path adds either one Imports line per namespace found or a single line starting with
      // an apostrophe, which VB treats as a comment. A missing file, a failed load or an assembly
      // without namespaces therefore still leaves compilable source. Example: a nonexistent path
      // yields "'Import failed for '<path>'. File not found.".
      foreach (string path in script.References)
      {
        if (File.Exists(path))
        {
          try
          {
            // Assembly.LoadFrom loads the file into the running process to list its namespaces;
            // any exception from loading or scanning becomes a comment line below.
            var namespaces = GH_ScriptComponentUtilities.FindAllNameSpaces(Assembly.LoadFrom(path));

            // Write assembly import information:
            if (namespaces == null || namespaces.Count == 0) { importBlock.AppendLine(string.Format("'No namespaces could be found for '{0}'", path)); }
            else
              foreach (var ns in namespaces)
                if (ns != null && ns.Length > 0)
                  importBlock.AppendLine(string.Format("Imports {0}", ns));
          }
          catch (Exception e)
          {
            importBlock.AppendLine(string.Format("'Import failed for '{0}': {1}", path, e.Message));
          }
        }
        else
        {
          importBlock.AppendLine(string.Format("'Import failed for '{0}'. File not found.", path));
        }
      }

      logger?.Invoke("--- CodeBlock_Imports");
      logger?.Invoke(importBlock.ToString());
      logger?.Invoke("---");

      // Logging and this final blank line happen only on the path with references; the earlier
      // returns log nothing.
      importBlock.AppendLine();
      return importBlock.ToString();
    }
    /// <summary>
    /// Joins input and output declarations with ", ", dropping an empty side so no stray comma
    /// appears. Example: "ByVal x As Object, ByVal y As Object" plus "ByRef A As Object" gives
    /// "ByVal x As Object, ByVal y As Object, ByRef A As Object".
    /// </summary>
    private string CodeBlock_Parameters()
    {
      var input_parameters = CodeBlock_InputParameters();
      var output_parameters = CodeBlock_OutputParameters();

      if (string.IsNullOrEmpty(input_parameters) && string.IsNullOrEmpty(output_parameters)) return string.Empty;
      else if (string.IsNullOrEmpty(input_parameters)) return output_parameters;
      else if (string.IsNullOrEmpty(output_parameters)) return input_parameters;
      else return input_parameters + ", " + output_parameters;
    }
    private string CodeBlock_InputParameters()
    {
      var lines = new List<string>();
      var block = string.Empty;

      if (Params.Input.Count == 0) return block;

      for (int i = 0; i <= (Params.Input.Count) - 1; i++)
      {
        // Every input must be a Param_ScriptVariable or this cast throws InvalidCastException.
        var param = (Param_ScriptVariable)Params.Input[i];
        // Falls back to Object when there is no hint and also when the hint's type name is null or
        // empty.
        var typename = "Object";
        if (param.TypeHint != null)
          typename = param.TypeHint.TypeName;
        if (string.IsNullOrEmpty(typename))
          typename = "Object";

        var line = string.Empty;
        var nickname = GH_Convert.ToVariableName(param.NickName);
        nickname = MungeParameterName(nickname);

        // Item keeps the type, list wraps it in List(Of T) and tree wraps it in DataTree(Of T).
        // Example: a list input "pts" with hint type name T gives "ByVal pts As List(Of T)". Any
        // other access value adds an empty string.
        switch (param.Access)
        {
          case GH_ParamAccess.item:
            line = string.Format("ByVal {0} As {1}", nickname, typename);
            break;

          case GH_ParamAccess.list:
            line = string.Format("ByVal {0} As List(Of {1})", nickname, typename);
            break;

          case GH_ParamAccess.tree:
            line = string.Format("ByVal {0} As DataTree(Of {1})", nickname, typename);
            break;
        }

        lines.Add(line);
      }


      if (lines.Count == 0)
        block = lines[0];
      else
        block = string.Join(", ", lines.ToArray());

      return block;
    }
    private string CodeBlock_OutputParameters()
    {
      var lines = new List<string>();
      var block = string.Empty;

      // Outputs before FirstOutputIndex are skipped here and in every other output helper.
      if (Params.Output.Count == FirstOutputIndex) return block;

      for (int i = FirstOutputIndex; i <= (Params.Output.Count) - 1; i++)
      {
        var nickname = GH_Convert.ToVariableName(Params.Output[i].NickName);
        nickname = MungeParameterName(nickname);
        // Outputs take no type hints, so each is ByRef As Object and the script sets it by
        // assigning to the parameter.
        lines.Add(string.Format("ByRef {0} As Object", nickname));
      }

      if (lines.Count == 0)
        block = string.Empty;
      else
        block = string.Join(", ", lines.ToArray());


      return block;
    }

    /// <summary>
    /// Emits one line per input from the resource template for its access kind, with the
    /// placeholder tokens replaced by the escaped nickname, the type name and the input index.
    /// </summary>
    private string CodeBlock_InputParameterAssignment()
    {
      StringBuilder code = new StringBuilder();

      for (int i = 0; i <= (Params.Input.Count) - 1; i++)
      {
        var param = (Param_ScriptVariable)Params.Input[i];

        var nickname = GH_Convert.ToVariableName(param.NickName);
        nickname = MungeParameterName(nickname);

        var typehint = param.TypeHint;
        // Unlike the parameter list, the fallback here is System.Object, and an empty hint type
        // name is not replaced.
        var typename = "System.Object";
        if (typehint != null)
          typename = typehint.TypeName;

        var line = string.Empty;
        switch (Params.Input[i].Access)
        {
          case GH_ParamAccess.item:
            line = Resources.VB_InputParamItem_Template;
            break;
          case GH_ParamAccess.list:
            line = Resources.VB_InputParamList_Template;
            break;
          case GH_ParamAccess.tree:
            line = Resources.VB_InputParamTree_Template;
            break;

          // An unknown access kind abandons the whole block: the lines already built are discarded
          // and an empty string is returned after the trace assertion.
          default:
            Grasshopper.Tracing.Assert(new Guid("{59BDA08B-E7BD-42e5-B72F-4740E62311B6}"), "Invalid Parameter Access flag. Source code generation failed.");
            return string.Empty;
        }

        line = line.Replace("{7F0A2DDA-D43D}", nickname);
        line = line.Replace("{C62D29C7-F213}", typename);
        // i is the input's position in Params.Input, so the template reads from the same slot the
        // parameter occupies.
        line = line.Replace("{C9474A41-931A}", i.ToString());
        code.Append(line + Environment.NewLine);
      }

      return code.ToString();
    }
    /// <summary>
    /// Each output local starts as Nothing, so an output the script never assigns still has a
    /// defined value.
    /// </summary>
    private string CodeBlock_OutputParameterDeclarations()
    {
      StringBuilder code = new StringBuilder();

      for (int i = FirstOutputIndex; i <= (Params.Output.Count) - 1; i++)
      {
        var nickname = GH_Convert.ToVariableName(Params.Output[i].NickName);
        nickname = MungeParameterName(nickname);
        code.AppendLine(string.Format("  Dim {0} As System.Object = Nothing", nickname));
      }

      return code.ToString();
    }
    /// <summary>
    /// Lists input names, then output names, in the same order and with the same escaping as
    /// CodeBlock_Parameters, so each local reaches the matching RunScript parameter by position.
    /// Example: inputs x, y and output A give "x, y, A".
    /// </summary>
    private string CodeBlock_ParameterSignature()
    {
      var variables = new List<string>();

      for (int i = 0; i <= (Params.Input.Count) - 1; i++)
      {
        var nickname = GH_Convert.ToVariableName(Params.Input[i].NickName);
        nickname = MungeParameterName(nickname);

        variables.Add(nickname);
      }

      for (int i = FirstOutputIndex; i <= (Params.Output.Count) - 1; i++)
      {
        var nickname = GH_Convert.ToVariableName(Params.Output[i].NickName);
        nickname = MungeParameterName(nickname);

        variables.Add(nickname);
      }

      return string.Join(", ", variables.ToArray());
    }

    private string CodeBlock_ParameterAssignment()
    {
      StringBuilder code = new StringBuilder();

      for (int i = FirstOutputIndex; i <= (Params.Output.Count) - 1; i++)
      {
        var nickname = GH_Convert.ToVariableName(Params.Output[i].NickName);
        nickname = MungeParameterName(nickname);

        // The index written is the output's real position, which starts at FirstOutputIndex rather
        // than zero.
        var line = Resources.VB_OutputParam_Template;
        line = line.Replace("{7F0A2DDA-D43D}", nickname);
        line = line.Replace("{C9474A41-931A}", i.ToString());
        code.Append(line);
      }

      return code.ToString();
    }

    /// <summary>
    /// VB identifiers ignore case, so both the table keys and the lookup use ToUpperInvariant. A
    /// match is wrapped in square brackets, VB's escaped-identifier form, and keeps the caller's
    /// casing. Example: "next" becomes "[next]", while "x" is returned unchanged.
    /// </summary>
    public static string MungeParameterName(string name)
    {
      if(m_keywords == null)
      {
        m_keywords = new SortedDictionary<string, string>();
        // Splitting on both carriage return and line feed with RemoveEmptyEntries handles either
        // line ending. Each keyword must appear only once ignoring case, because Add throws
        // ArgumentException on a duplicate key.
        var lines = Resources.VB_LanguageKeywords.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        foreach(var line in lines)
        {
          m_keywords.Add(line.ToUpperInvariant(), line);
        }
      }

      if (m_keywords.ContainsKey(name.ToUpperInvariant()))
        return string.Format("[{0}]", name);

      return name;
    }

    protected override System.Drawing.Bitmap Icon
    {
      get { return Resources.VB_24x24; }
    }
    /// <summary>
    /// This GUID identifies the component in saved files and must equal Upgrader_VB.UpgradeTo for
    /// old components to upgrade into this one.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("{079BD9BD-54A0-41d4-98AF-DB999015F63D}"); }
    }
    protected internal override string HtmlHelp_Source()
    {
      Grasshopper.GUI.HTML.GH_HtmlFormatter html = new Grasshopper.GUI.HTML.GH_HtmlFormatter();
      html.Title = "VB.NET Scripting";
      html.Description = @"This component attempts to compile and run user specified VB.NET code. By default, the component contains no code. You can supply code by double-clicking the component or by picking the ""Edit…"" menu item. <BR><BR>Any errors that occur during compilation are sent to the 'out' output parameter and the component menu. <BR><BR> By default, there are two input parameters {x,y} and one output parameter {A}, all of which are of type <a href=""http://msdn.microsoft.com/en-us/library/system.object.aspx"" target=""_blank"">System.Object</a>. Input and output parameters can be added, deleted and renamed through the component menu.";
      html.ContactURI = "https://forum.example/";

      html.AddRemark(@"If you are certain that a specific input parameter always provides data of the same type (say, Integer or OnCircle), then you can specify a type-hint for that parameter. Type-hints improve type-fidelity and runtime performance by removing some late-binding issues. <BR> Output parameters do not support type-hints at this point in spacetime.");
      html.AddRemark(@"You can use the Print() functions to echo strings to the 'out' parameter. Print works similar to <a href=""http://msdn.microsoft.com/en-us/library/system.string.format.aspx"" target=""_blank"">System.String.Format()</a>.");
      html.AddRemark(@"You can use the Reflect() functions to gain information regarding classes and methods. For example, if you wish to get more information about the data that is available through the input parameter 'x', write: <BR> Reflect(x) <BR><BR> A string with type method information will be written to the 'out' parameter. Overloaded methods will appear only once in this list. <BR><BR> If you want additional information about a specific method, then use: <BR> Reflect(x, ""MethodName"") <BR><BR> Which does provide information for all overloads.");
      html.AddRemark(@"Inside your code you can use the 'app' field which references the currently active MRhinoApp instance.");
      html.AddRemark(@"Inside your code you can use the 'doc' field which references the currently active MRhinoDoc instance.");
      html.AddRemark(@"Since your custom code ends up inside a method of a class definition, you cannot define additional custom classes or methods. If you want more information about how the compiled source code looks, you can export the code via the component menu.");
      html.AddRemark(@"All VB.NET user code is placed inside a dynamically generated class template which is then compiled into an assembly using the <a href=""http://en.wikipedia.org/wiki/Common_Language_Runtime"" target=""_blank"">CLR</a> compiler that ships with the DotNET framework. This assembly exists purely in the memory of the computer and will not be unloaded until Rhino exits.");
      return html.HtmlFormat();
    }
    protected override string SourceCodeDialogTitle => "VB Source code output";
    protected override string SourceCodeFileFilter => "Visual Basic code (*.vb)|*.vb";
    protected override string SourceCodeProductName => "Visual Basic";
    protected override Grasshopper.GUI.Script.GH_ScriptLanguage Language => GH_ScriptLanguage.QuasiMsVisualBasic;
  }
}
