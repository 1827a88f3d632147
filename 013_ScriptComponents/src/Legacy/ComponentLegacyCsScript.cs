/*
 * Turns a legacy C# script component's user code into a complete C# source text and compiles it in
 * memory. CreateSource loads a text template and fills each placeholder token with a generated
 * block. The blocks are using lines from the referenced assemblies, the method parameter list, the
 * user's code and extra code, per-input assignment code, output declarations, the call argument
 * list and per-output assignment code. Every block is built from the component's current Params,
 * keeps input order, and starts outputs at index 1. CompileSource then passes the finished text to
 * the CodeDOM C# compiler, using the parameters from CompilerParams.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.HTML;
using Grasshopper.GUI.Script;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;
using RH = Rhino;
using Microsoft.CSharp;

namespace ScriptComponents.Legacy
{
#pragma warning disable CS0618 // Type or member is obsolete
    public class ComponentLegacyCsScript : ComponentLegacySdkGenericScript
    {
        public ComponentLegacyCsScript() : base("DotNET C# Script (LEGACY)", "C#", "A C#.NET scriptable component")
        {
        }

        /// <summary>
        /// Builds a new list on every get, so callers can change it freely. The separators only
        /// split the offered hints into groups.
        /// </summary>
        protected override List<IGH_TypeHint> AvailableTypeHints
		{
			get
			{
				List<IGH_TypeHint> rc = new List<IGH_TypeHint>(12)
				{
					new GH_HintSeparator(),
					new GH_BooleanHint_CS(),
					new GH_IntegerHint_CS(),
					new GH_DoubleHint_CS(),
					new GH_StringHint_CS(),
					new GH_DateTimeHint(),
					new GH_ColorHint(),
					new GH_HintSeparator(),
					new GH_HintSeparator(),
					new LS_OnCurveHint(),
					new LS_OnSurfaceHint(),
					new LS_OnBrepHint(),
					new LS_OnMeshHint()
				};
				return rc;
			}
		}

		/// <summary>
		/// CompileAssemblyFromSource reports compile errors through the returned CompilerResults
		/// instead of throwing, so callers must check its Errors.
		/// </summary>
		protected override CompilerResults CompileSource(string source)
		{
			CodeDomProvider prov = new CSharpCodeProvider();
			CompilerParameters prms = CompilerParams();
            return prov.CompileAssemblyFromSource(prms, source);
		}

		/// <summary>
		/// Each Replace swaps every occurrence of one token. The year comes from the local clock,
		/// so the same script can produce different text in another year.
		/// </summary>
		protected override string CreateSource(ScriptUserData script)
		{
			if (script == null) throw new ArgumentNullException(nameof(script));

			string source = Utility.FixNewlines(Resources.Legacy_CS_Script_Template);
            source = source.Replace("{F1E9C364-7C5C}", CodeBlock_Imports(script));
            source = source.Replace("{D02A6304-4F0B}", DateTime.Now.Year.ToString());
            source = source.Replace("{C5D44693-359B}", CodeBlock_Parameters());
            source = source.Replace("{661C96CD-DE31}", script._source);
            source = source.Replace("{5EFBB44A-673A}", script._extra);
            source = source.Replace("{9DA6A9FD-EDED}", CodeBlock_InputParameterAssignment());
            source = source.Replace("{64702E61-FE2B}", CodeBlock_OutputParameterDeclarations());
            source = source.Replace("{1A0040B5-9A3F}", CodeBlock_ParameterSignature());
            source = source.Replace("{04BE4B3A-3ED4}", CodeBlock_ParameterAssignment());
            return source;

		}

		/// <summary>
		/// Returns empty for a null or empty reference list. Otherwise each path adds a using line
		/// for each namespace found in its assembly, or a single comment line when the file is
		/// missing, loading throws, or no namespaces are found. Problems therefore appear as
		/// comments in the generated source and do not stop generation. Example: a present a.dll
		/// with namespaces N1 and N2, plus a missing b.dll, gives 'using N1;', 'using N2;' and one
		/// 'File not found' comment.
		/// </summary>
		private string CodeBlock_Imports(ScriptUserData script)
		{
			if (script == null) throw new ArgumentNullException(nameof(script));

			if (script._references == null)
				return string.Empty;
			if (script._references.Count == 0)
				return string.Empty;

			StringBuilder str = new StringBuilder();
			foreach (string path in script._references)
			{
				if (File.Exists(path))
				{
					try
					{
						// LoadFrom loads the assembly into the running process so that reflection
						// can list its namespaces.
						Assembly asm = Assembly.LoadFrom(path);
						List<string> spaces = GH_ScriptComponentUtilities.FindAllNameSpaces(asm);
						if (spaces == null || spaces.Count == 0)
						{
							str.AppendLine(string.Format("//No namespaces could be found for '{0}'", path));
						}
						else
						{
							foreach (string space in spaces)
								str.AppendLine(string.Format("using {0};", space));
						}
					}
					catch (Exception e)
					{
						str.AppendLine(string.Format("//Import failed for '{0}': {1}", path, e.Message));
					}
				}
				else
				{
					str.AppendLine(string.Format("//Import failed for '{0}'. File not found.", path));
				}
			}

			return str.ToString();
		}
		/// <summary>
		/// Adds the ', ' separator only when both parts are non-empty. Example: inputs x and y with
		/// outputs [out, A] give 'object x, object y, ref object A'. With no inputs the result is
		/// just 'ref object A'.
		/// </summary>
		private string CodeBlock_Parameters()
		{
			string block_grasshopper = CodeBlock_InputParameters();
			string block_python = CodeBlock_OutputParameters();

			if (string.IsNullOrEmpty(block_grasshopper) && string.IsNullOrEmpty(block_python))
				return string.Empty;
			if (string.IsNullOrEmpty(block_grasshopper))
				return block_python;
			if (string.IsNullOrEmpty(block_python))
				return block_grasshopper;

			return block_grasshopper + ", " + block_python;
		}
		/// <summary>
		/// Declares one parameter per input, in input order. The type is the hint's TypeName, or
		/// object when there is no hint or the name is empty, and list-access inputs become
		/// List&lt;T&gt;. Example: item input x with no hint and list input y whose hint TypeName
		/// is int give 'object x, List&lt;int&gt; y'.
		/// </summary>
		private string CodeBlock_InputParameters()
		{
			List<string> lines = new List<string>();
			string code;

			if (Params.Input.Count == 0)
				return string.Empty;

			for (int i = 0; i <= Params.Input.Count - 1; i++)
			{
				// The cast requires every input to be a Param_ScriptVariable; any other parameter
				// type raises InvalidCastException here.
				Param_ScriptVariable P = (Param_ScriptVariable)Params.Input[i];

				string type_name = "object";
				if (P.TypeHint != null)
					type_name = P.TypeHint.TypeName;
				if (string.IsNullOrEmpty(type_name))
					type_name = "object";

				string line = null;

				if (P.Access == GH_ParamAccess.list)
					line = string.Format("List<{1}> {0}", P.NickName, type_name);
				else
					line = string.Format("{1} {0}", P.NickName, type_name);

				lines.Add(line);
			}

			if (lines.Count == 0)
				code = lines[0];
			else
				code = string.Join(", ", lines.ToArray());

			return code;
		}
		/// <summary>
		/// Output 0 is never declared. Each later output becomes 'ref object Name', always typed
		/// object, and a component with only one output yields an empty string.
		/// </summary>
		private string CodeBlock_OutputParameters()
		{
			List<string> lines = new List<string>();
			string code = string.Empty;

			if (Params.Output.Count == 1)
				return code;

			for (int i = 1; i <= Params.Output.Count - 1; i++)
			{
				IGH_Param P = Params.Output[i];
				lines.Add(string.Format("ref object {0}", P.NickName));
			}

			if (lines.Count == 0)
				code = lines[0];
			else
				code = string.Join(", ", lines.ToArray());

			return code;
		}
		/// <summary>
		/// Fills the list or item template once per input with its nickname, its type name and its
		/// index i, and ends each block with a newline. Any other access flag triggers an assertion
		/// and returns empty for the whole method, dropping the blocks already built.
		/// </summary>
		private string CodeBlock_InputParameterAssignment()
		{
			StringBuilder str = new StringBuilder();
			for (int i = 0; i <= Params.Input.Count - 1; i++)
			{
				string name = Params.Input[i].NickName;
				IGH_TypeHint hint = ((Param_ScriptVariable)Params.Input[i]).TypeHint;

				string type_name = "object";
				if (hint != null)
				{
					type_name = hint.TypeName;
				}

				string block = null;
				if (Params.Input[i].Access == GH_ParamAccess.list)
				{
					block = Resources.Legacy_CS_InputParamList_Template;
				}
				else if (Params.Input[i].Access == GH_ParamAccess.item)
				{
					block = Resources.Legacy_CS_InputParam_Template;
				}
				else
				{
					Tracing.Assert(new Guid("{A19D1222-F009-46c6-8DB4-70390DF4D1C4}"), "Invalid Parameter Access flag. Source code generation failed.");
					return string.Empty;
				}

				block = Utility.FixNewlines(block);
				block = block.Replace("{7F0A2DDA-D43D}", name);
				block = block.Replace("{C62D29C7-F213}", type_name);
				block = block.Replace("{C9474A41-931A}", i.ToString());

				str.Append(block + Environment.NewLine);
			}
			return str.ToString();
		}

		/// <summary>
		/// Declares, one per line, an object local set to null for each output from index 1. These
		/// locals have the same names that CodeBlock_ParameterSignature passes by ref.
		/// </summary>
		private string CodeBlock_OutputParameterDeclarations()
		{
			StringBuilder block = new StringBuilder();
			for (int i = 1; i <= Params.Output.Count - 1; i++)
				block.AppendLine(string.Format("  object {0} = null;", Params.Output[i].NickName));
			return block.ToString();
		}

		/// <summary>
		/// Argument order matches the parameter order from CodeBlock_Parameters: inputs first, then
		/// outputs from index 1 prefixed with 'ref'. Example: inputs x and y with outputs [out, A]
		/// give 'x, y, ref A'.
		/// </summary>
		private string CodeBlock_ParameterSignature()
		{
			List<string> vars = new List<string>();
			for (int i = 0; i <= Params.Input.Count - 1; i++)
				vars.Add(Params.Input[i].NickName);
			for (int i = 1; i <= Params.Output.Count - 1; i++)
				vars.Add("ref " + Params.Output[i].NickName);
			return string.Join(", ", vars.ToArray());
		}
		/// <summary>
		/// Fills the output template for each output from index 1 with its nickname and index.
		/// Unlike the input blocks, nothing is appended between blocks, so the template text
		/// decides the line breaks.
		/// </summary>
		private string CodeBlock_ParameterAssignment()
		{
			StringBuilder str = new StringBuilder();
			for (int i = 1; i <= Params.Output.Count - 1; i++)
			{
				string name = Params.Output[i].NickName;
				string block = Resources.Legacy_CS_OutputParam_Template;

				block = Utility.FixNewlines(block);
				block = block.Replace("{7F0A2DDA-D43D}", name);
				block = block.Replace("{C9474A41-931A}", i.ToString());

				str.Append(block);
			}
			return str.ToString();
		}
		protected override string DefaultCode
		{
			get { return "    //your code here…"; }
		}

		protected override Bitmap Icon
		{
			get { return Resources.LegacyCSComponent; }
        }

		/// <summary>
		/// Grasshopper identifies saved components of this type by this fixed Guid, so changing it
		/// would break loading of existing files.
		/// </summary>
		public override Guid ComponentGuid
		{
			get { return new Guid("{88C3F2B5-27F7-48a2-9528-1397FAD62B93}"); }
		}

		/// <summary>
		/// The page is a title and description followed by remarks in the order they are added,
		/// rendered by HtmlFormat.
		/// </summary>
		protected internal override string HtmlHelp_Source()
		{
			var html = new GH_HtmlFormatter
			{
				Title = "C# Scripting",
				Description = "This component attempts to compile and run user specified C# code. By default, the component contains no code. You can supply code by double-clicking the component or by picking the \"Edit…\" menu item. " +
							  "<BR><BR>Any errors that occur during compilation are sent to the 'out' output parameter and the component menu. " +
							  "<BR><BR> By default, there are two input parameters {x,y} and one output parameter {A}, all of which are of type <a href=\"http://msdn.microsoft.com/en-us/library/system.object.aspx\" target=\"_blank\">System.Object</a>. " +
							  "Input and output parameters can be added, deleted and renamed through the component menu.",
				ContactURI = "https://discourse.teltera.com/"
			};

			html.AddRemark("If you are certain that a specific input parameter always provides data of the same type (say, int or OnCircle), then you can specify a type-hint for that parameter. " +
						   "Type-hints improve type-fidelity and runtime performance by removing some late-binding issues. C# is fairly picky about type safety, so chances are you'll have to supply type-hints in order for your script to compile. " +
						   "<BR> Output parameters do not support type-hints at this point in spacetime.");

			html.AddRemark("You can use the Print() functions to echo strings to the 'out' parameter. Print works similar to <a href=\"http://msdn.microsoft.com/en-us/library/system.string.format.aspx\" target=\"_blank\">System.String.Format()</a>.");

			html.AddRemark("You can use the Reflect() functions to gain information regarding classes and methods. For example, if you wish to get more information about the data that is available through the input parameter 'x', write: <BR><BR> Reflect(x); <BR><BR> " +
						   "A string with type method information will be written to the 'out' parameter. Overloaded methods will appear only once in this list. <BR><BR> If you want additional information about a specific method, then use: <BR><BR> Reflect(x, \"MethodName\"); <BR><BR> Which does provide information for all overloads.");

			html.AddRemark("Inside your code you can use the 'app' field which references the currently active MRhinoApp instance.");
			html.AddRemark("Inside your code you can use the 'doc' field which references the currently active MRhinoDoc instance.");

			html.AddRemark("Since your custom code ends up inside a method of a class definition, you cannot define additional custom classes or methods. If you want more information about how the compiled source code looks, you can export the code via the component menu.");

			html.AddRemark("All C# user code is placed inside a dynamically generated class template which is then compiled into an assembly using the <a href=\"http://en.wikipedia.org/wiki/Common_Language_Runtime\" target=\"_blank\">CLR</a> compiler " +
						   "that ships with the DotNET framework. " +
						   "This assembly exists purely in the memory of the computer and will not be unloaded until Rhino exits.");

			return html.HtmlFormat();
		}
		protected override GH_ScriptLanguage Language
		{
			get { return GH_ScriptLanguage.CSharp; }
		}

		/// <summary>
		/// These are the title, file filter and product name for the source-code output dialog. The
		/// filter uses the 'description|pattern' file-dialog format.
		/// </summary>
		protected override string SourceCodeDialogTitle
		{
			get { return "C# Source code output"; }
		}

		protected override string SourceCodeFileFilter
		{
			get { return "C# code (*.cs)|*.cs"; }
		}

		protected override string SourceCodeProductName
		{
			get { return "C#"; }
		}
	}
#pragma warning restore CS0618 // Type or member is obsolete
}
