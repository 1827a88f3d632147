/*
 * Grasshopper-specific script type whose code setup adds references and source-text transformers,
 * and whose compile step switches a diagnostic filter on. For C#, one transformer rewrites the
 * editor's template of a Script_Instance class by removing placeholder members, inserting working
 * Print and Reflect helpers and document fields, and extending the using list. A second
 * transformer rebuilds the RunScript signature from the declared inputs and outputs. Visual Basic
 * gets a matching template rewrite without the signature rebuild. The static WriteCode and
 * ReadCode methods store the language spec, title and Base64-encoded text in a GH_IO chunk;
 * ArchiveExtensions calls them for single and indexed scripts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using GH_IO;
using GH_IO.Serialization;

using Grasshopper.Kernel;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Text;

using RhinoCodePluginGH.Extensions;

using RhinoCodePlatform.GH;

namespace RhinoCodePluginGH
{
  public class Script : Script<GH_ScriptInstance>
  {
    /// <summary>
    /// Wildcard language specs, matched in CreateCode against the script's own LanguageSpec to
    /// decide which transformers to add.
    /// </summary>
    public static LanguageSpec PythonSpec { get; } = new LanguageSpec("*.*.python");
    public static LanguageSpec CSharpSpec { get; } = new LanguageSpec("*.*.csharp");
    public static LanguageSpec VisualBasicSpec { get; } = new LanguageSpec("*.*.visualbasic");

    /// <summary>
    /// The filter is added to the code's diagnostics in CreateCode. Its Enabled flag is updated
    /// after each compile.
    /// </summary>
    private readonly ScriptInstanceDiagFilter _diagFilter = new ScriptInstanceDiagFilter();

    private class ScriptInstanceDiagFilter : DiagnosticFilter
    {
      public bool Enabled { get; set; }

      /// <summary>
      /// When enabled, this drops any diagnostic whose message mentions the template members that
      /// the transformers supply (Script_Instance, RhinoDocument, GrasshopperDocument, Component,
      /// Iteration, Print and Reflect). When disabled, every diagnostic passes.
      /// </summary>
      public override bool Passes(Diagnostic diagnostic)
      {
        return !Enabled || (
          !diagnostic.Message.Contains("'Script_Instance' does not implement") &&
          !diagnostic.Message.Contains("'RhinoDocument' does not exist") &&
          !diagnostic.Message.Contains("'GrasshopperDocument' does not exist") &&
          !diagnostic.Message.Contains("'Component' does not exist") &&
          !diagnostic.Message.Contains("'Iteration' does not exist") &&
          !diagnostic.Message.Contains("'Print' does not exist") &&
          !diagnostic.Message.Contains("'Reflect' does not exist"));
      }
    }

    public Script()
    { }

    public Script(LanguageIdentity langId) : base(langId)
    { }

    public Script(ICode code) : base(code)
    { }

    public Script(string text) : base(text)
    { }

    public Script(System.Uri storageUri) : base(storageUri)
    { }

    public Script(IStorage storage) : base(storage)
    { }

    public Script(Script script) : base(script)
    { }

    public override Code CreateCode(System.Uri ownerUri)
    {
      // The base call fills m_cachedCode, which this override then extends and returns.
      base.CreateCode(ownerUri);
      // These references make System.Drawing, the GH_ScriptInstance assembly, GH_IO and this
      // plugin's own types available to compiled scripts.
      m_cachedCode.References.Add(typeof(System.Drawing.Color).Assembly);
      m_cachedCode.References.Add(typeof(GH_ScriptInstance).Assembly);
      m_cachedCode.References.Add(typeof(GH_ISerializable).Assembly);
      m_cachedCode.References.Add(typeof(Script).Assembly);

      // Only C# and Visual Basic scripts get text transformers. Other languages, Python included,
      // get the references and the filter only.
      if (CSharpSpec.Matches(LanguageSpec))
      {
        // C# gets both the template rewrite and the RunScript signature rewrite. The two are
        // registered under different transformer groups (Code and Assembly).
        m_cachedCode.Text.Transformers.Push(s_csXformer);
        m_cachedCode.Text.Transformers.Push(s_csRunMethodXformer);
      }
      else if (VisualBasicSpec.Matches(LanguageSpec))
      {
        m_cachedCode.Text.Transformers.Push(s_vbXformer);
      }

      m_cachedCode.Diagnostics.Filters.Add(_diagFilter);
      return m_cachedCode;
    }

    protected override void Compile(BuildKind build)
    {
      base.Compile(build);
      // After every compile the filter is on exactly when the compile produced an instance. If no
      // instance was produced, all diagnostics are reported unfiltered.
      _diagFilter.Enabled = m_cachedCompile.Instance != null;
    }

    #region Inject GH types

    private class GH_CSScriptTransformer : CodeTextTransformer
    {
      private static readonly Regex s_ghRefFinder = new Regex(@"using Grasshopper.Kernel.Types;");
      /// <summary>
      /// Matches the class header followed by any line breaks and the opening brace. The brace is
      /// consumed, so the replacement text has to supply its own.
      /// </summary>
      private static readonly Regex s_classFinder = new Regex(@"public class Script_Instance : GH_ScriptInstance[\r\n]*\{");
      private static readonly Regex s_printFinder = new Regex(@"private void Print\(string text\) \{ /\* Implementation hidden\. \*/ \}");
      private static readonly Regex s_printArgsFinder = new Regex(@"private void Print\(string format, params object\[\] args\) \{ /\* Implementation hidden\. \*/ \}");
      private static readonly Regex s_reflectFinder = new Regex(@"private void Reflect\(object obj\) \{ /\* Implementation hidden\. \*/ \}");
      private static readonly Regex s_reflectMethodFinder = new Regex(@"private void Reflect\(object obj, string method_name\) \{ /\* Implementation hidden\. \*/ \}");
      private static readonly Regex s_rhinoDocFinder = new Regex(@"private readonly RhinoDoc RhinoDocument;");
      private static readonly Regex s_ghDocFinder = new Regex(@"private readonly GH_Document GrasshopperDocument;");
      private static readonly Regex s_ghCompFinder = new Regex(@"private readonly IGH_Component Component;");
      private static readonly Regex s_ghIterFinder = new Regex(@"private readonly int Iteration;");
      /// <summary>
      /// Replacement header: it opens the class body, adds an empty InvokeRunScript override, and
      /// declares Print, Reflect and the four context fields as protected members. Print and
      /// Reflect write to the console.
      /// </summary>
      static readonly string s_scriptInstanceReplacement = (
        "public class Script_Instance : GH_ScriptInstance\n{\npublic override void InvokeRunScript(IGH_Component owner, object rhinoDocument, int iteration, List<object> inputs, IGH_DataAccess DA) {}\n" +
        "protected virtual void Print(string text) { Console.WriteLine(text); }\n" +
        "protected virtual void Print(string format, params object[] args) { Console.WriteLine(string.Format(format, args)); }\n" +
        "protected virtual void Reflect(object obj) { Console.WriteLine(GH_ScriptComponentUtilities.ReflectType_CS(obj)); }\n" +
        "protected virtual void Reflect(object obj, string method_name) { Console.WriteLine(GH_ScriptComponentUtilities.ReflectType_CS(obj, method_name)); }\n" +
        "protected readonly RhinoDoc RhinoDocument;\nprotected readonly GH_Document GrasshopperDocument;\nprotected readonly IGH_Component Component;\nprotected readonly int Iteration;\n");

      public GH_CSScriptTransformer() : base(CodeTextTransformerGroup.Code)
      { }

      public override bool Transform(ICode code, string text, out string xformedText)
      {
        xformedText = text;

        // The GH_IO usings are added only when the Grasshopper.Kernel.Types using is present,
        // since they are inserted in its place.
        xformedText = s_ghRefFinder.Replace(xformedText,
          "using Grasshopper.Kernel.Types;\nusing GH_IO;\nusing GH_IO.Serialization;\n");

        // The private placeholder Print and Reflect members and the private readonly fields are
        // removed here. Their protected versions come back with the class header replacement
        // below, so none of them ends up declared twice.
        xformedText = s_printFinder.Replace(xformedText, "");
        xformedText = s_printArgsFinder.Replace(xformedText, "");
        xformedText = s_reflectFinder.Replace(xformedText, "");
        xformedText = s_reflectMethodFinder.Replace(xformedText, "");
        xformedText = s_rhinoDocFinder.Replace(xformedText, "");
        xformedText = s_ghDocFinder.Replace(xformedText, "");
        xformedText = s_ghCompFinder.Replace(xformedText, "");
        xformedText = s_ghIterFinder.Replace(xformedText, "");
        xformedText = s_classFinder.Replace(xformedText, s_scriptInstanceReplacement);
        return true;
      }
    }

    private static readonly CodeTextTransformer s_csXformer = new GH_CSScriptTransformer();
    #endregion

    #region Inject RunScript wrapper
    private class GH_CSScriptRunMethodTransformer : CodeTextTransformer
    {
      /// <summary>
      /// The doubled braces in the interpolated string leave the literal "{0}", which string.Format
      /// fills with the parameter list.
      /// </summary>
      static string s_runScriptFormat = $"private void RunScript({{0}})";
      /// <summary>
      /// The dot does not match line breaks, so this matches from "RunScript(" to the last ")" on
      /// the same line and replaces the whole signature.
      /// </summary>
      static readonly Regex s_runScriptFinder = new Regex(@"private void RunScript\(.+\)");

      public GH_CSScriptRunMethodTransformer() : base(CodeTextTransformerGroup.Assembly)
      { }

      public override bool Transform(ICode code, string text, out string xformedText)
      {
        var sb = new System.Text.StringBuilder();
        var inputs = code.Inputs.ToArray();
        var outputs = code.Outputs.ToArray();
        // Inputs come first as "Type name", and outputs follow as "out Type name". Every item is
        // comma-separated. For example, inputs x of type Double and y of type Object plus output a
        // of type Object give "private void RunScript(Double x, Object y, out Object a)".
        int count = inputs.Length - 1;
        for (int i = 0; i < inputs.Length; i++)
        {
          var input = inputs[i];
          sb.Append(input.ValueType.Name);
          sb.Append(" ");
          sb.Append(input.Name);
          if (i < count)
            sb.Append(", ");
        }
        // The comma between the two groups is written only when both groups are non-empty. This
        // avoids a leading or trailing comma when there are no inputs or no outputs.
        if (inputs.Length > 0 && outputs.Length > 0)
          sb.Append(", ");
        count = outputs.Length - 1;
        for (int i = 0; i < outputs.Length; i++)
        {
          var output = outputs[i];
          sb.Append("out ");
          sb.Append(output.ValueType.Name);
          sb.Append(" ");
          sb.Append(output.Name);
          if (i < count)
            sb.Append(", ");
        }
        var runScriptMethod = string.Format(s_runScriptFormat, sb);
        xformedText = s_runScriptFinder.Replace(text, runScriptMethod);
        return true;
      }
    }
    private static readonly GH_CSScriptRunMethodTransformer s_csRunMethodXformer = new GH_CSScriptRunMethodTransformer();
    #endregion

    #region Visual Basic

    private class GH_VBScriptTransformer : CodeTextTransformer
    {
      private static readonly Regex s_ghRefFinder = new Regex(@"Imports Grasshopper.Kernel.Types");
      /// <summary>
      /// Matches the class line and the Inherits line, allowing whitespace after the first line
      /// break and taking one trailing line-break character. The replacement repeats both lines and
      /// then appends the members.
      /// </summary>
      private static readonly Regex s_classFinder = new Regex(@"Public Class Script_Instance[\r\n]\s*Inherits GH_ScriptInstance[\r\n]");
      private static readonly Regex s_printFinder = new Regex(@"Private Sub Print\(ByVal text As String\)[\r\n]\s*'Implementation hidden in Script Edit mode\.\.\.[\r\n]\s*End Sub");
      private static readonly Regex s_printArgsFinder = new Regex(@"Private Sub Print\(ByVal format As String, ByVal ParamArray args As Object\(\)\)[\r\n]\s*'Implementation hidden in Script Edit mode\.\.\.[\r\n]\s*End Sub");
      private static readonly Regex s_reflectFinder = new Regex(@"Private Sub Reflect\(ByVal obj As Object\)[\r\n]\s*'Implementation hidden in Script Edit mode\.\.\.[\r\n]\s*End Sub");
      private static readonly Regex s_reflectMethodFinder = new Regex(@"Private Sub Reflect\(ByVal obj As Object, ByVal method_name As String\)[\r\n]\s*'Implementation hidden in Script Edit mode\.\.\.[\r\n]\s*End Sub");
      private static readonly Regex s_rhinoDocFinder = new Regex(@"Private Readonly RhinoDocument As RhinoDoc");
      private static readonly Regex s_ghDocFinder = new Regex(@"Private Readonly GrasshopperDocument as GH_Document");
      private static readonly Regex s_ghCompFinder = new Regex(@"Private Readonly Component As IGH_Component");
      private static readonly Regex s_ghIterFinder = new Regex(@"Private Readonly Iteration As Integer");
      /// <summary>
      /// Unlike the C# version, the helpers and fields inserted here are Private and the fields are
      /// not ReadOnly. The InvokeRunScript override has an empty body.
      /// </summary>
      static readonly string s_scriptInstanceReplacement = (
        "Public Class Script_Instance\n    Inherits GH_ScriptInstance\n" +
        "Public Overrides Sub InvokeRunScript(ByVal owner As IGH_Component,\n" +
        "                                     ByVal rhinoDocument As Object,\n" +
        "                                     ByVal iteration As Int32,\n" +
        "                                     ByVal inputs As List(Of Object),\n" +
        "                                     ByVal DA As IGH_DataAccess)\n" +
        "End Sub\n" +
        "Private Sub Print(ByVal text As String)\n" +
        "Console.WriteLine(text)\n" +
        "End Sub\n" +
        "Private Sub Print(ByVal format As String, ByVal ParamArray args As Object())\n" +
        "Console.WriteLine(string.Format(format, args))\n" +
        "End Sub\n" +
        "Private Sub Reflect(ByVal obj As Object)\n" +
        "Console.WriteLine(GH_ScriptComponentUtilities.ReflectType_CS(obj))\n" +
        "End Sub\n" +
        "Private Sub Reflect(ByVal obj As Object, ByVal method_name As String)\n" +
        "Console.WriteLine(GH_ScriptComponentUtilities.ReflectType_CS(obj, method_name))\n" +
        "End Sub\n" +
        "Private RhinoDocument As RhinoDoc\n" +
        "Private GrasshopperDocument As GH_Document\n" +
        "Private Component As IGH_Component\n" +
        "Private Iteration As Integer\n");

      public GH_VBScriptTransformer() : base(CodeTextTransformerGroup.Code)
      { }

      /// <summary>
      /// Runs the same steps in the same order as the C# transformer, applied to the Visual Basic
      /// template text.
      /// </summary>
      public override bool Transform(ICode code, string text, out string xformedText)
      {
        xformedText = text;

        xformedText = s_ghRefFinder.Replace(xformedText,
          "Imports Grasshopper.Kernel.Types\nImports GH_IO\nImports GH_IO.Serialization\n");

        xformedText = s_printFinder.Replace(xformedText, "");
        xformedText = s_printArgsFinder.Replace(xformedText, "");
        xformedText = s_reflectFinder.Replace(xformedText, "");
        xformedText = s_reflectMethodFinder.Replace(xformedText, "");
        xformedText = s_rhinoDocFinder.Replace(xformedText, "");
        xformedText = s_ghDocFinder.Replace(xformedText, "");
        xformedText = s_ghCompFinder.Replace(xformedText, "");
        xformedText = s_ghIterFinder.Replace(xformedText, "");
        xformedText = s_classFinder.Replace(xformedText, s_scriptInstanceReplacement);
        return true;
      }
    }

    private static readonly CodeTextTransformer s_vbXformer = new GH_VBScriptTransformer();
    #endregion

    #region IO

    public static bool WriteCode(GH_IWriter writer, Script script)
    {
      // The language spec is always written. Title and Text are written only when they are
      // non-empty, so ReadCode has to cope with either of them being absent.
      writer.SetLanguageSpec("LanguageSpec", script.LanguageSpec);

      if (!string.IsNullOrEmpty(script.Title))
      {
        writer.SetString("Title", script.Title);
      }

      if (!string.IsNullOrEmpty(script.Text))
      {
        // The text is stored as Base64 of its character data, and ReadCode reverses this with
        // StorageCharData.FromBase64Chars.
        writer.SetString("Text", new StorageCharData(script.Text).ToBase64());
      }

      return true;
    }

    /// <summary>
    /// Each stored field overwrites the matching property only when it is present in the archive.
    /// Missing fields leave the script's current values, and the method returns true in every case.
    /// </summary>
    public static bool ReadCode(GH_IReader reader, ref Script script)
    {
      LanguageSpec languageSpec = null;
      if (reader.TryGetLanguageSpec("LanguageSpec", ref languageSpec))
      {
        script.LanguageSpec = languageSpec;
      };

      string title = null;
      if (reader.TryGetString("Title", ref title))
      {
        script.Title = title;
      }

      string base64Text = null;
      if (reader.TryGetString("Text", ref base64Text))
      {
        script.Text = StorageCharData.FromBase64Chars(base64Text).Characters;
      }

      return true;
    }

    #endregion
  }
}
