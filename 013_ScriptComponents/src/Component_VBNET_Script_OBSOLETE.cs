/*
 * Turns the user's script and the component's current parameters into a complete VB.NET source
 * file and compiles it in memory. CreateSource fills a resource template by replacing placeholder
 * tokens with generated blocks: imports from referenced assemblies, the method signature, input
 * unpacking, output declarations and output assignment. CompileSource then turns that text into an
 * assembly. Each block reads Params.Input and Params.Output when it is called, so the blocks only
 * agree if the parameters do not change while source is being built. Every output loop starts at
 * index 1, which leaves the first output out of the generated code.
 */
using System;
using System.CodeDom.Compiler;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Drawing;

using Microsoft.VisualBasic;

using Grasshopper.GUI.HTML;
using Grasshopper.GUI.Script;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;

namespace ScriptComponents
{
  /// <summary>
  /// This class provides an implementation of Component_GenericScript that is
  /// heavily customized and configured to provide VB.NET scripting services.
  /// <para>The compiler output parameter is reserved for the Grasshopper compiler.</para>
  /// </summary>
  public class Component_VBNET_Script_OBSOLETE : Component_GenericScript_OBSOLETE
  {
    /// <summary>
    /// Default constructor that describes the component to the Grasshopper environment.
    /// </summary>
    public Component_VBNET_Script_OBSOLETE()
      : base("VB Script (Legacy)", "VB", "A VB.NET scriptable component")
    { }

    /// <summary>
    /// Gets the type hints that are available for the VB.NET component.
    /// </summary>
    protected override List<IGH_TypeHint> AvailableTypeHints
    {
      // A new list is built on every get, so a caller that changes it does not affect later calls.
      // GH_HintSeparator entries split the menu into groups: plain values, basic geometry,
      // curves/surfaces/meshes and annotations.
      get { return new List<IGH_TypeHint>()
        {
          new GH_NullHint(),
          new GH_HintSeparator(),

          new GH_BooleanHint_VB(),
          new GH_IntegerHint_VB(),
          new GH_DoubleHint_VB(),
          new GH_ComplexHint(),
          new GH_StringHint_VB(),
          new GH_DateTimeHint(),
          new GH_ColorHint(),
          new GH_GuidHint(),

          new GH_HintSeparator(),
          new GH_Point3dHint(),
          new GH_Vector3dHint(),
          new GH_PlaneHint(),
          new GH_IntervalHint(),
          new GH_UVIntervalHint(),
          new GH_Rectangle3dHint(),
          new GH_BoxHint(),
          new GH_TransformHint(),

          new GH_HintSeparator(),
          new GH_LineHint(),
          new GH_CircleHint(),
          new GH_ArcHint(),
          new GH_PolylineHint(),
          new GH_CurveHint(),
          new GH_SurfaceHint(),
          new GH_ExtrusionHint(),
          new GH_BrepHint(),
          new GH_MeshHint(),
          new GH_PointCloudHint(),
          new GH_GeometryBaseHint(),

          new GH_HintSeparator(),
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
    /// Compile a source code to an Assembly.
    /// </summary>
    /// <returns>Compiler results.</returns>
    protected override CompilerResults CompileSource(string source)
    {
      // A new VB.NET provider is created for each compile.
      Microsoft.VisualBasic.VBCodeProvider provider = new Microsoft.VisualBasic.VBCodeProvider();

      // The generated text goes in as a one-element array, so a single assembly is produced.
      // Compile errors come back in the returned CompilerResults rather than as exceptions.
      return provider.CompileAssemblyFromSource(CompilerParams(), new string[] { source });
    }

    /// <summary>
    /// Create the complete VB source code for the class.
    /// </summary>
    /// <param name="script">ScriptSource code.</param>
    /// <returns>Complete and compilable source code.</returns>
    protected override string CreateSource(ScriptSource script)
    {
      // Null is rejected before any template work. ScriptCode and AdditionalCode are inserted as
      // they are, so their text becomes part of the generated class.
      if (script == null) { throw new ArgumentNullException("script"); }

      // Each Replace swaps one placeholder token for a generated block, and an empty block simply
      // removes its token. User code is inserted before the last five replacements run, so any of
      // those later token strings written in user code would also be replaced.
      return Resources.VB_Script_Template
      .Replace("{D3221BB2-BFB4}", CodeBlock_Imports(script))
      .Replace("{D02A6304-4F0B}", DateTime.Now.Year.ToString())
      .Replace("{C5D44693-359B}", CodeBlock_Parameters())
      .Replace("{661C96CD-DE31}", script.ScriptCode)
      .Replace("{5EFBB44A-673A}", script.AdditionalCode)
      .Replace("{9DA6A9FD-EDED}", CodeBlock_InputParameterAssignment())
      .Replace("{64702E61-FE2B}", CodeBlock_OutputParameterDeclarations())
      .Replace("{1A0040B5-9A3F}", CodeBlock_ParameterSignature())
      .Replace("{04BE4B3A-3ED4}", CodeBlock_ParameterAssignment());
    }

    /// <summary>
    /// Writes one VB Imports line for each namespace found in each referenced file. When a
    /// reference adds nothing, it writes a VB comment line (leading apostrophe) saying why, so a
    /// bad reference shows up in the exported source and does not stop generation.
    /// </summary>
    private string CodeBlock_Imports(ScriptSource script)
    {
      if (script == null) { throw new ArgumentNullException("script"); }
      // A null or empty reference list gives an empty imports block.
      if (script.References == null) { return string.Empty; }
      if (script.References.Count == 0) { return string.Empty; }

      StringBuilder sb = new StringBuilder();
      foreach (string path in script.References)
      {
        // Existing files are handled inside this branch and skip the not-found comment through the
        // continue below.
        if (File.Exists(path))
        {
          // Attempt to import namespaces.
          try
          {
            // Assembly.LoadFrom loads the file into the running process so its namespaces can be
            // listed. Any load or scan exception is caught and written out as a comment with the
            // path and message.
            List<string> names = GH_ScriptComponentUtilities.FindAllNameSpaces(Assembly.LoadFrom(path));
            if (names == null || names.Count == 0)
              sb.AppendLine(string.Format("'No namespaces could be found for '{0}'", path));
            else
            {
              foreach (string name in names)
              {
                // Null or empty namespace names are skipped so that no bare Imports line is
                // written.
                if (name == null || name.Length == 0) { continue; }

                sb.AppendLine(string.Format("Imports {0}", name));
              }
            }
          }
          catch (Exception ex) { sb.AppendLine(string.Format("'Import failed for '{0}': {1}", path, ex.Message)); }

          continue;
        }

        // Reached only when the path does not exist on disk.
        sb.AppendLine(string.Format("'Import failed for '{0}'. File not found.", path));
      }

      return sb.ToString();
    }

    /// <summary>
    /// Joins the input and output declarations into one parameter list and adds the comma only when
    /// both sides are non-empty. For example, "ByVal x As Object" and "ByRef A As Object" give
    /// "ByVal x As Object, ByRef A As Object".
    /// </summary>
    private string CodeBlock_Parameters()
    {
      string inputs = CodeBlock_InputParameters();
      string outputs = CodeBlock_OutputParameters();

      if (string.IsNullOrEmpty(inputs) && string.IsNullOrEmpty(outputs)) { return string.Empty; }
      if (string.IsNullOrEmpty(inputs)) { return outputs; }
      if (string.IsNullOrEmpty(outputs)) { return inputs; }

      return inputs + ", " + outputs;
    }

    /// <summary>
    /// Recreate the input parameter signature.
    /// </summary>
    /// <returns>Concatenation of all the input parameter variables and their types as a function declaration.</returns>
    private string CodeBlock_InputParameters()
    {
      List<string> p = new List<string>();
      string rc = string.Empty;
      if (Params.Input.Count == 0) { return rc; }

      for (int i = 0; i <= Params.Input.Count - 1; i++)
      {
        // Every input must be a Param_ScriptVariable; any other parameter type makes this cast
        // throw InvalidCastException.
        Param_ScriptVariable v = (Param_ScriptVariable)Params.Input[i];

        // Falls back to Object both when there is no hint and when the hint's TypeName is null or
        // empty.
        string type = "Object";
        if ((v.TypeHint != null)) { type = v.TypeHint.TypeName; }
        if (string.IsNullOrEmpty(type)) { type = "Object"; }

        string decl = string.Empty;
        // Access picks the VB shape: item uses the bare type, list wraps it in List(Of T) and tree
        // in DataTree(Of T). For example, a list input y whose hint TypeName is Double becomes
        // "ByVal y As List(Of Double)".
        switch (v.Access)
        {
          case GH_ParamAccess.item:
            decl = string.Format("ByVal {0} As {1}", v.NickName, type);
            break;

          case GH_ParamAccess.list:
            decl = string.Format("ByVal {0} As List(Of {1})", v.NickName, type);
            break;

          case GH_ParamAccess.tree:
            decl = string.Format("ByVal {0} As DataTree(Of {1})", v.NickName, type);
            break;
        }

        p.Add(decl);
      }

      if (p.Count == 0) { rc = p[0]; }
      else { rc = string.Join(", ", p.ToArray()); }
      return rc;
    }

    /// <summary>
    /// Recreate the output parameter signature.
    /// </summary>
    /// <returns>Concatenation of all the output parameter variables and their types as a function declaration.</returns>
    private string CodeBlock_OutputParameters()
    {
      List<string> p = new List<string>();
      string rc = string.Empty;
      // With a single output only the skipped first one exists, so there is nothing to declare.
      if (Params.Output.Count == 1) { return rc; }

      // Outputs are passed ByRef and always typed Object, and counting from 1 keeps the first
      // output out of the signature.
      for (int i = 1; i <= Params.Output.Count - 1; i++)
      {
        IGH_Param param = Params.Output[i];

        p.Add(string.Format("ByRef {0} As Object", param.NickName));
      }

      if (p.Count == 0) { rc = p[0]; }
      else { rc = string.Join(", ", p.ToArray()); }
      return rc;
    }

    /// <summary>
    /// Writes one unpacking snippet per input, using the resource template chosen by Access, and
    /// fills in the nickname, type and input index. For example, input 0 named x with no hint fills
    /// the item template with x, System.Object and 0.
    /// </summary>
    private string CodeBlock_InputParameterAssignment()
    {
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i <= Params.Input.Count - 1; i++)
      {
        string name = Params.Input[i].NickName;
        IGH_TypeHint hint = ((Param_ScriptVariable)Params.Input[i]).TypeHint;

        // Unlike the signature block, this default is the qualified System.Object. A hint's
        // TypeName is used whenever a hint exists, even if that TypeName is empty.
        string type = "System.Object";

        if (hint != null) { type = hint.TypeName; }

        string template = string.Empty;
        switch (Params.Input[i].Access)
        {
          case GH_ParamAccess.item:
            template = Resources.VB_InputParamItem_Template;
            break;

          case GH_ParamAccess.list:
            template = Resources.VB_InputParamList_Template;
            break;

          case GH_ParamAccess.tree:
            template = Resources.VB_InputParamTree_Template;
            break;

          // An unknown Access value raises a trace assertion and drops the whole block, returning
          // an empty string instead of a partial one.
          default:
            Grasshopper.Tracing.Assert(
              new Guid("{59BDA08B-E7BD-42e5-B72F-4740E62311B6}"),
              "Invalid Parameter Access flag. Source code generation failed.");
            return string.Empty;
        }

        template = template.Replace("{7F0A2DDA-D43D}", name);
        template = template.Replace("{C62D29C7-F213}", type);
        // The zero-based position in Params.Input fills the index token, which ties each snippet
        // to its own input slot.
        template = template.Replace("{C9474A41-931A}", i.ToString());

        // Each snippet is followed by a newline so that consecutive snippets stay on separate
        // lines.
        sb.Append(template + Environment.NewLine);
      }

      return sb.ToString();
    }

    private string CodeBlock_OutputParameterDeclarations()
    {
      StringBuilder sb = new StringBuilder();
      // Declares one local per output from index 1, set to Nothing, so an output the script never
      // assigns still has a defined value.
      for (int i = 1; i <= Params.Output.Count - 1; i++)
      {
        //Due to if/else compilation issues with casting outputs as a declared type, always use System.Object

        sb.AppendLine(string.Format("  Dim {0} As System.Object = Nothing", Params.Output[i].NickName));
      }

      return sb.ToString();
    }

    /// <summary>
    /// Lists every input nickname and then every output nickname from index 1, in the same order
    /// CodeBlock_Parameters uses for the declarations. For example, inputs x and y with outputs out
    /// and A give "x, y, A".
    /// </summary>
    private string CodeBlock_ParameterSignature()
    {
      List<string> p = new List<string>();
      for (int i = 0; i <= Params.Input.Count - 1; i++) { p.Add(Params.Input[i].NickName); }
      for (int i = 1; i <= Params.Output.Count - 1; i++) { p.Add(Params.Output[i].NickName); }

      return string.Join(", ", p.ToArray());
    }

    /// <summary>
    /// For each output from index 1, fills the output template with its nickname and its index in
    /// Params.Output so the value goes to the matching slot. Snippets are appended with no added
    /// newline, unlike the input snippets.
    /// </summary>
    private string CodeBlock_ParameterAssignment()
    {
      StringBuilder sb = new StringBuilder();
      for (int i = 1; i <= Params.Output.Count - 1; i++)
      {
        string name = Params.Output[i].NickName;
        string template = Resources.VB_OutputParam_Template;
        template = template.Replace("{7F0A2DDA-D43D}", name);
        template = template.Replace("{C9474A41-931A}", i.ToString());

        sb.Append(template);
      }

      return sb.ToString();
    }

    /// <summary>
    /// Gets the default VB.NET template script code.
    /// </summary>
    protected override string DefaultCode
    {
      // The leading apostrophe makes the default text a VB comment, so a new component's script
      // does nothing until it is edited.
      get { return "    'your code goes here…"; }
    }

    protected override Bitmap Icon { get { return Resources.VB_24x24; } }
    public override Guid ComponentGuid
    {
      // Fixed identifier Grasshopper uses to recognise this component type in saved definitions;
      // changing it would stop existing files from matching this class.
      get { return new Guid("{1e9e08fc-c31e-49eb-a36c-90de5e62e5f5}"); }
    }

    protected internal override string HtmlHelp_Source()
    {
      // Builds the help page from a formatter holding a title, description, contact address and a
      // series of remarks, then renders it to HTML with HtmlFormat.
      var h = new GH_HtmlFormatter
      {
        Title = "VB.NET Scripting",
        Description = "This component attempts to compile and run user specified VB.NET code. By default, the component contains no code. You can supply code by double-clicking the component or by picking the \"Edit…\" menu item. " + "<BR>" + "<BR>Any errors that occur during compilation are sent to the 'out' output parameter and the component menu. " + "<BR>" + "<BR> By default, there are two input parameters {x,y} and one output parameter {A}, all of which are of type <a href=\"http://msdn.microsoft.com/en-us/library/system.object.aspx\" target=\"_blank\">System.Object</a>. Input and output parameters can be added, deleted and renamed through the component menu.",
        ContactURI = "https://forum.example/"
      };

      h.AddRemark(
        "If you are certain that a specific input parameter always provides data of the same type (say, Integer or OnCircle), then you can specify a type-hint for that parameter. Type-hints improve type-fidelity and runtime performance by removing some late-binding issues. "
          + "<BR>"
          + " Output parameters do not support type-hints at this point in spacetime."
      );

      h.AddRemark("You can use the Print() functions to echo strings to the 'out' parameter. Print works similar to <a href=\"http://msdn.microsoft.com/en-us/library/system.string.format.aspx\" target=\"_blank\">System.String.Format()</a>.");

      h.AddRemark(
        "You can use the Reflect() functions to gain information regarding classes and methods. For example, if you wish to get more information about the data that is available through the input parameter 'x', write: "
          + "<BR>"
          + " Reflect(x) <BR><BR> A string with type method information will be written to the 'out' parameter. Overloaded methods will appear only once in this list. <BR><BR> If you want additional information about a specific method, then use: <BR> Reflect(x, \"MethodName\") <BR><BR> Which does provide information for all overloads."
      );

      h.AddRemark("Inside your code you can use the 'app' field which references the currently active MRhinoApp instance.");
      h.AddRemark("Inside your code you can use the 'doc' field which references the currently active MRhinoDoc instance.");

      h.AddRemark(
        "Since your custom code ends up inside a method of a class definition, you cannot define additional custom classes or methods. If you want more information about how the compiled source code looks, you can export the code via the component menu."
      );
      h.AddRemark("All VB.NET user code is placed inside a dynamically generated class template which is then compiled into an assembly using the <a href=\"http://en.wikipedia.org/wiki/Common_Language_Runtime\" target=\"_blank\">CLR</a> compiler that ships with the DotNET framework. This assembly exists purely in the memory of the computer and will not be unloaded until Rhino exits.");

      return h.HtmlFormat();
    }

    protected override string SourceCodeDialogTitle { get { return "VB Source code output"; } }

    /// <summary>
    /// Filter for the export save dialog, in the Windows Forms description|pattern format.
    /// </summary>
    protected override string SourceCodeFileFilter { get { return "Visual Basic code (*.vb)|*.vb"; } }

    protected override string SourceCodeProductName { get { return "Visual Basic"; } }

    protected override GH_ScriptLanguage Language
    {
      // Tells the base class which scripting language this component generates.
      get { return GH_ScriptLanguage.VisualBasic; }
    }
  }
}
