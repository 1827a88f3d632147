/*
 * Turns the component's parameters and the user's C# text into complete source files and compiles
 * them with Roslyn. CreateSourceForCompile fills the script template with imports, a method
 * signature built from the inputs and outputs, and the user's script and additional code. It also
 * adds the glue that reads inputs, declares output locals, invokes the method by ref and writes
 * the outputs back. CompileSource then parses that text into a one-tree library compilation, while
 * CreateSourceForEdit fills a separate edit template with only imports, signature and code. Every
 * generated identifier passes through MungeParameterName, whose keyword table is static and shared
 * by all instances.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Reflection;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.GUI.HTML;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

using Grasshopper.GUI.Script;
using Grasshopper.Kernel.Parameters.Hints;


namespace ScriptComponents
{
    /// <summary>
    /// Component which provides interop using C# code compiled at runtime.
    /// </summary>
    public class Component_CSNET_Script : Component_AbstractScript_Roslyn
    {
        /// <summary>
        /// Starts true, so a new component reports itself obsolete until ToggleObsolete(false) is
        /// called.
        /// </summary>
        private bool _obsolete = true;
        /// <summary>
        /// Maps each upper-cased keyword to its original spelling; MungeParameterName fills it on
        /// first use, and every instance shares it.
        /// </summary>
        private static SortedDictionary<string, string> _keywords;

        public override bool Obsolete
        {
            get { return _obsolete; }
        }

        /// <summary>
        /// Stores the flag and then expires the preview, so the canvas is redrawn to reflect the
        /// new state.
        /// </summary>
        public void ToggleObsolete(bool obsolete)
        {
            _obsolete = obsolete;
            this.ExpirePreview(true);
        }

        /// <summary>
        /// Hidden exposure keeps this component off the component tabs.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Default constructor
        /// </summary>
        public Component_CSNET_Script()
            : base(
                "C# Script",
                "C#",
                "A C#.NET scriptable component")
        {
        }

        /// <summary>
        /// A new list is built on every read. The hints appear in this order, and the
        /// GH_HintSeparator entries split them into groups.
        /// </summary>
        protected override List<IGH_TypeHint> AvailableTypeHints => new List<IGH_TypeHint>()
        {
            new GH_NullHint(),
            new GH_HintSeparator(),
            new GH_BooleanHint_CS(),
            new GH_IntegerHint_CS(),
            new GH_DoubleHint_CS(),
            new GH_ComplexHint(),
            new GH_StringHint_CS(),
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
            new GH_SubDHint(),
            new GH_MeshHint(),
            new GH_PointCloudHint(),
            new GH_GeometryBaseHint(),
            new GH_HintSeparator(),
            new GH_HatchHint(),
            new GH_TextDotHint(),
            new GH_TextEntityHint(),
            new GH_LeaderHint(),
            new GH_DimensionHint(),
            new GH_AnnotationBaseHint(),
        };

        /// <summary>
        /// Parses the whole generated text as one syntax tree and wraps it in a library compilation
        /// with GetCSharpReferences; nothing is emitted or checked for errors here.
        /// </summary>
        protected override Compilation CompileSource(string assemblyName, string source)
        {
            SyntaxTree tree = CSharpSyntaxTree.ParseText(source);
            CSharpCompilationOptions options = new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary);

            return CSharpCompilation.Create(assemblyName, new[] { tree }, GetCSharpReferences(), options);
        }

        /// <summary>
        /// Yields every reference the base supplies, then one extra entry.
        /// </summary>
        private IEnumerable<MetadataReference> GetCSharpReferences()
        {
            foreach (var reference in GetReferences())
                yield return reference;

            // The assembly that holds RuntimeBinderException is the one the compiler needs when
            // script code uses dynamic.
            yield return MetadataReference.CreateFromFile(typeof(Microsoft.CSharp.RuntimeBinder.RuntimeBinderException).Assembly.Location);
        }

        /// <summary>
        /// Fills the edit template with imports, parameter list, script body and additional code.
        /// The start and end marker tags stay in the text, because only the compile path strips
        /// them.
        /// </summary>
        protected override string CreateSourceForEdit(ScriptSource code)
        {
            if (code == null)
            {
                throw new ArgumentNullException(nameof(code));
            }
            var sourceForEdit = Resources.CS_Edit_Template;

            sourceForEdit = sourceForEdit.Replace(TagCustomUsingContent, CodeBlock_Imports(code));
            sourceForEdit = sourceForEdit.Replace(TagRunScriptArguments, CodeBlock_Parameters());
            sourceForEdit = sourceForEdit.Replace(TagRunScriptContent, code.ScriptCode);
            sourceForEdit = sourceForEdit.Replace(TagAdditionalContent, code.AdditionalCode);

            logger?.Invoke("sourceForEdit: " + Environment.NewLine + sourceForEdit);

            return sourceForEdit;
        }

        /// <summary>
        /// Returns three offsets plus the finished source. Each offset is where the using block,
        /// the script body or the additional code begins, and IndexOf gives -1 if the template
        /// lacks that tag.
        /// </summary>
        protected override Tuple<int, int, int, string> CreateSourceForCompile(ScriptSource script)
        {
            if (script == null)
            {
                throw new ArgumentNullException(nameof(script));
            }

            string sourceForCompile = Resources.CS_Script_Template;

            // Measured before the imports are inserted, so this is where the imports begin.
            int beginUsingOffset = sourceForCompile.IndexOf(TagCustomUsingContent);
            sourceForCompile = sourceForCompile.Replace(TagCustomUsingContent, CodeBlock_Imports(script));

            sourceForCompile = sourceForCompile.Replace(TagRunScriptArguments, CodeBlock_Parameters());
            // Each offset is taken just before its own tag is replaced, so it already reflects
            // every substitution made earlier in this method.
            sourceForCompile = sourceForCompile.Replace(TagRunScriptStart, string.Empty);

            int beginCodeOffset = sourceForCompile.IndexOf(TagRunScriptContent);
            sourceForCompile = sourceForCompile.Replace(TagRunScriptContent, script.ScriptCode);

            sourceForCompile = sourceForCompile.Replace(TagRunScriptEnd, string.Empty);

            sourceForCompile = sourceForCompile.Replace(TagAdditionalStart, string.Empty);
            int beginCommonOffset = sourceForCompile.IndexOf(TagAdditionalContent);
            sourceForCompile = sourceForCompile.Replace(TagAdditionalContent, script.AdditionalCode);

            // These four blocks form the invocation glue: input reads, output local declarations,
            // the call's argument list and the output write-back. Their parameter order must match
            // the signature from CodeBlock_Parameters.
            sourceForCompile = sourceForCompile.Replace(TagAssignInputs, CodeBlock_InputParameterAssignment());
            sourceForCompile = sourceForCompile.Replace(TagDeclareOutputs, CodeBlock_OutputParameterDeclarations());
            sourceForCompile = sourceForCompile.Replace(TagInvokeArguments, CodeBlock_ParameterSignature());
            sourceForCompile = sourceForCompile.Replace(TagAssignOutputs, CodeBlock_ParameterAssignment());

            sourceForCompile = sourceForCompile.Replace(TagAdditionalEnd, string.Empty);
            sourceForCompile = sourceForCompile.Replace(TagInvokeScriptStart, string.Empty);
            sourceForCompile = sourceForCompile.Replace(TagInvokeScriptEnd, string.Empty);

            logger?.Invoke("sourceForCompile: " + Environment.NewLine + sourceForCompile);
            // The logger is optional; when it is null, nothing is logged.
            return Tuple.Create(beginUsingOffset, beginCodeOffset, beginCommonOffset, sourceForCompile);
        }

        #region Source code generation

        /// <summary>
        /// With CustomUsing set, the user's own using text is returned unchanged and references are
        /// not scanned.
        /// </summary>
        private string CodeBlock_Imports(ScriptSource script)
        {
            if (script == null)
                throw new ArgumentNullException(nameof(script));

            if (script.CustomUsing)
                return script.UsingCode;

            StringBuilder sb = new StringBuilder();

            sb.AppendLine("using System.IO;");
            sb.AppendLine("using System.Linq;");
            sb.AppendLine("using System.Data;");
            sb.AppendLine("using System.Drawing;");
            sb.AppendLine("using System.Reflection;");
            sb.AppendLine("using System.Windows.Forms;");
            sb.AppendLine("using System.Xml;");
            sb.AppendLine("using System.Xml.Linq;");
            sb.AppendLine("using System.Runtime.InteropServices;");
            sb.AppendLine();

            sb.AppendLine("using Rhino.DocObjects;");
            sb.AppendLine("using Rhino.Collections;");
            sb.AppendLine("using GH_IO;");
            // Append without a newline, so with no references the block ends right after this
            // line; AppendLine below adds the break only when namespaces follow.
            sb.Append("using GH_IO.Serialization;");
            if (script.References == null) return sb.ToString();
            if (script.References.Count == 0) return sb.ToString();
            sb.AppendLine();

            // One line is written per reference: either a using for each non-empty namespace
            // found, or a comment line naming the path when the file is missing, the scan finds no
            // namespaces or loading throws.
            foreach (String path in script.References)
            {
                if (System.IO.File.Exists(path))
                {
                    try
                    {
                        // Assembly.LoadFrom loads the file into the running process in order to
                        // read its namespaces.
                        List<string> namespaces = GH_ScriptComponentUtilities.FindAllNameSpaces(Assembly.LoadFrom(path));
                        if (namespaces == null || namespaces.Count == 0)
                            sb.AppendLine(string.Format("//No namespaces could be found for '{0}'", path));
                        else
                            foreach (string space in namespaces)
                                if (!(space == null || space.Length == 0))
                                    sb.AppendLine(string.Format("using {0};", space));
                    }
                    catch (Exception ex)
                    {
                        sb.AppendLine(string.Format("//Import failed for '{0}': {1}", path, ex.Message));
                    }
                }
                else
                    sb.AppendLine(string.Format("//Import failed for '{0}'. File not found.", path));
            }
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// Joins the input and output declarations with a comma only when both are non-empty. For
        /// example, "double x, object y" and "ref object A" give "double x, object y, ref object
        /// A", and inputs alone give just "double x, object y".
        /// </summary>
        private string CodeBlock_Parameters()
        {
            string left = this.CodeBlock_InputParameters();
            string right = this.CodeBlock_OutputParameters();
            if (string.IsNullOrEmpty(left) && string.IsNullOrEmpty(right))
                return string.Empty;
            if (string.IsNullOrEmpty(left))
                return right;
            return string.IsNullOrEmpty(right) ? left : left + ", " + right;
        }

        /// <summary>
        /// Declares one argument per input. The type comes from the type hint's TypeName and falls
        /// back to object when the hint is absent or its name is empty, and the access flag picks
        /// the form. A double hint on x gives "double x" for item access, "List&lt;double&gt; x"
        /// for list access and "DataTree&lt;double&gt; x" for tree access.
        /// </summary>
        private string CodeBlock_InputParameters()
        {
            List<string> inputArgList = new List<string>();
            string inputArgs = string.Empty;
            if (Params.Input.Count == 0)
                return inputArgs;

            for (int index = 0; index <= Params.Input.Count - 1; ++index)
            {
                // Every input must be a Param_ScriptVariable, otherwise the cast throws.
                Param_ScriptVariable scriptParam = (Param_ScriptVariable)Params.Input[index];
                string typeName = "object";
                if (scriptParam.TypeHint != null)
                    typeName = (scriptParam.TypeHint.TypeName);
                if (string.IsNullOrEmpty(typeName))
                    typeName = "object";
                string argument = string.Empty;
                // The nickname is first turned into a variable name, then escaped if it collides
                // with a keyword.
                string variableName = GH_Convert.ToVariableName(scriptParam.NickName);
                string paramName = MungeParameterName(variableName);
                switch (scriptParam.Access)
                {
                    case GH_ParamAccess.item:
                        argument = string.Format("{1} {0}", paramName, typeName);
                        break;
                    case GH_ParamAccess.list:
                        argument = string.Format("List<{1}> {0}", paramName, typeName);
                        break;
                    case GH_ParamAccess.tree:
                        argument = string.Format("DataTree<{1}> {0}", paramName, typeName);
                        break;
                }
                inputArgList.Add(argument);
            }
            if (inputArgList.Count == 1)
            {
                inputArgs = inputArgList[0];
            }
            else
            {
                inputArgs = string.Join(", ", inputArgList.ToArray());
            }

            return inputArgs;
        }

        /// <summary>
        /// Outputs below FirstOutputIndex are skipped. Every remaining output becomes "ref object
        /// Name", because outputs carry no type hints.
        /// </summary>
        private string CodeBlock_OutputParameters()
        {
            List<string> outputArgList = new List<string>();
            string outputArgs = string.Empty;
            // An output count equal to FirstOutputIndex means there are no script outputs, so the
            // list is empty.
            if (Params.Output.Count == FirstOutputIndex)
                return outputArgs;

            for (int index = FirstOutputIndex; index <= Params.Output.Count - 1; ++index)
            {
                string variableName = GH_Convert.ToVariableName(Params.Output[index].NickName);
                string paramName = MungeParameterName(variableName);
                outputArgList.Add(string.Format("ref object {0}", paramName));
            }
            if (outputArgList.Count == 0)
                outputArgs = string.Empty;
            else
                outputArgs = string.Join(", ", outputArgList.ToArray());
            return outputArgs;
        }

        /// <summary>
        /// Builds one assignment per input from the template chosen by access. Its markers are
        /// replaced with the escaped name, the hint's type name and the input's position in
        /// Params.Input, and each result ends with a newline.
        /// </summary>
        private string CodeBlock_InputParameterAssignment()
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int index = 0; index <= Params.Input.Count - 1; ++index)
            {
                Param_ScriptVariable scriptParam = (Param_ScriptVariable)Params.Input[index];
                string variableName = GH_Convert.ToVariableName(scriptParam.NickName);
                string nickName = MungeParameterName(variableName);
                var typeHint = scriptParam.TypeHint;
                string typeName = "object";
                if (typeHint != null)
                    typeName = (typeHint.TypeName);
                string template = string.Empty;
                switch (scriptParam.Access)
                {
                    case GH_ParamAccess.item:
                        template = Resources.CS_InputParamItem_Template;
                        break;
                    case GH_ParamAccess.list:
                        template = Resources.CS_InputParamList_Template;
                        break;
                    case GH_ParamAccess.tree:
                        template = Resources.CS_InputParamTree_Template;
                        break;
                    // On an unknown access flag, the whole block becomes empty and any assignments
                    // already built are discarded.
                    default:
                        Tracing.Assert(new Guid("{8010B35A-3F61-40ca-BB0A-8153692FC78D}"),
                          "Invalid Parameter Access flag. Source code generation failed.");
                        return string.Empty;
                }
                string assignment = template.Replace("{7F0A2DDA-D43D}", nickName).Replace("{C62D29C7-F213}", typeName).Replace("{C9474A41-931A}", index.ToString());
                stringBuilder.Append(assignment + Environment.NewLine);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Declares every script output as an object local set to null, so the invocation can pass
        /// it by ref.
        /// </summary>
        private string CodeBlock_OutputParameterDeclarations()
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int index = FirstOutputIndex; index <= Params.Output.Count - 1; ++index)
            {
                string variableName = GH_Convert.ToVariableName(Params.Output[index].NickName);
                string paramName = MungeParameterName(variableName);
                stringBuilder.AppendLine(string.Format("  object {0} = null;", paramName));
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Lists the inputs by name and then the outputs as "ref Name", in the same order as the
        /// declared signature. Inputs x, y and output A give "x, y, ref A".
        /// </summary>
        private string CodeBlock_ParameterSignature()
        {
            List<string> stringList = new List<string>();
            for (int index = 0; index <= Params.Input.Count - 1; ++index)
            {
                string variableName = GH_Convert.ToVariableName(Params.Input[index].NickName);
                string paramName = MungeParameterName(variableName);
                stringList.Add(paramName);
            }
            for (int index = FirstOutputIndex; index <= Params.Output.Count - 1; ++index)
            {
                string variableName = GH_Convert.ToVariableName(Params.Output[index].NickName);
                string paramName = MungeParameterName(variableName);
                stringList.Add("ref " + paramName);
            }
            return string.Join(", ", stringList.ToArray());
        }

        /// <summary>
        /// The index put into each output template is the position in Params.Output,
        /// FirstOutputIndex included, not a count from zero. The pieces are concatenated with no
        /// separator added.
        /// </summary>
        private string CodeBlock_ParameterAssignment()
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int index = FirstOutputIndex; index <= Params.Output.Count - 1; ++index)
            {
                string variableName = GH_Convert.ToVariableName(Params.Output[index].NickName);
                string nickName = MungeParameterName(variableName);
                string template = Resources.CS_OutputParam_Template;
                string assignment = template.Replace("{7F0A2DDA-D43D}", nickName).Replace("{C9474A41-931A}", index.ToString());
                stringBuilder.Append(assignment);
            }
            return stringBuilder.ToString();
        }

        public static string MungeParameterName(string name)
        {
            if (_keywords == null)
            {
                _keywords = new SortedDictionary<string, string>();
                // Splitting on both newline characters with RemoveEmptyEntries drops the blank
                // pieces that CR LF pairs would otherwise leave.
                var keywords = Resources.CS_LanguageKeywords.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                foreach (var keyword in keywords)
                {
                    // Keys are upper-cased so that the lookup below ignores case.
                    _keywords.Add(keyword.ToUpperInvariant(), keyword);
                }
            }

            if (_keywords.ContainsKey(name.ToUpperInvariant()))
            {
                return string.Format("@{0}", name);
            }

            return name;
        }

        #endregion

        #region Component display

        /// <summary>
        /// Gets an instance of 24x24 pixel icon for this component.
        /// </summary>
        protected override Bitmap Icon
        {
            get { return Resources.CS_24x24; }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Documents store components by this ID, and Upgrader_CS targets the same value.
            get { return new Guid("{A9A8EBD2-FFF5-4c44-A8F5-739736D129BA}"); }
        }

        /// <summary>
        /// Builds the help page as a title and description followed by remarks, which appear in the
        /// order they are added.
        /// </summary>
        protected internal override string HtmlHelp_Source()
        {
            GH_HtmlFormatter html = new GH_HtmlFormatter
            {
                Title = "C# Scripting",
                Description = "This component attempts to compile and run user specified C# code. " +
                "By default, the component contains no code. You can supply code by double-clicking the component " +
                "or by picking the \"Edit…\" menu item. <BR>" +
                "<BR>" +
                "Any errors that occur during compilation are sent to the 'out' output parameter and the component menu. <BR>" +
                "<BR>" +
                " By default, there are two input parameters {x,y} and one output parameter {A}, all of which are of " +
                "type <a href=\"http://msdn.microsoft.com/en-us/library/system.object.aspx\" target=\"_blank\">System.Object</a>. " +
                "Input and output parameters can be added, deleted and renamed through the component menu.",
                ContactURI = "https://discourse.teltera.com/"
            };

            html.AddRemark(
              "If you are certain that a specific input parameter always provides data of the same type " +
              "(say, int or OnCircle), then you can specify a type-hint for that parameter. Type-hints improve type-fidelity and " +
              "runtime performance by removing some late-binding issues. C# is fairly picky about type safety, so chances are " +
              "you'll have to supply type-hints in order for your script to compile. <BR> " +
              "Output parameters do not support type-hints at this point in spacetime.");

            html.AddRemark(
                "You can use the Print() functions to echo strings to the 'out' parameter. Print works similar to " +
                "<a href=\"http://msdn.microsoft.com/en-us/library/system.string.format.aspx\" target=\"_blank\">System.String.Format()</a>."
                );
            html.AddRemark(
                "You can use the Reflect() functions to gain information regarding classes and methods. For example," +
                " if you wish to get more information about the data that is available through the input parameter 'x', write: <BR>" +
                "<BR>" +
                " Reflect(x); <BR>" +
                "<BR>" +
                " A string with type method information will be written to the 'out' parameter. Overloaded methods will appear " +
                "only once in this list. <BR>" +
                "<BR>" +
                " If you want additional information about a specific method, then use: <BR>" +
                "<BR>" +
                " Reflect(x, \"MethodName\"); <BR>" +
                "<BR>" +
                " Which does provide information for all overloads."
                );
            html.AddRemark(
                "Inside your code you can use the 'app' field which references the currently active MRhinoApp instance." +
              "");
            html.AddRemark(
                "Inside your code you can use the 'doc' field which references the currently active MRhinoDoc instance." +
              "");
            html.AddRemark(
                "Since your custom code ends up inside a method of a class definition, you cannot define additional custom classes " +
                "or methods. If you want more information about how the compiled source code looks, you can export the code via the component menu.");
            html.AddRemark(
                "All C# user code is placed inside a dynamically generated class template which is then " +
                "compiled into an assembly using the <a href=\"http://en.wikipedia.org/wiki/Common_Language_Runtime\" target=\"_blank\">CLR</a> compiler that ships with " +
                "the DotNET framework. This assembly exists purely in the memory of the computer and will not be unloaded until Rhino exits.");

            return html.HtmlFormat();
        }
        #endregion

        /// <summary>
        /// These four values give the base class the language, dialog title, file filter and
        /// product name it uses when exporting source.
        /// </summary>
        protected override GH_ScriptLanguage Language => GH_ScriptLanguage.CS;

        protected override string SourceCodeDialogTitle => "C# Source code output";

        protected override string SourceCodeFileFilter => "C# code (*.cs)|*.cs";

        protected override string SourceCodeProductName => "C#";
    }
}
