/*
 * A legacy C# script component. CreateSource fills the embedded C# template from the script and
 * the component's parameters, and CompileSource compiles that source with the CodeDom C# provider.
 * The type-hint list sets which input types the user can pick, and the remaining overrides supply
 * the icon, id, default editor text and source-export labels.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.GUI.Script;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;
using Microsoft.CSharp;

namespace ScriptComponents
{
    /// <summary>
    /// The older C# script component, compiled with the CodeDom C# compiler. Upgrader_CS replaces
    /// it by Component_CSNET_Script, taking its script along.
    /// </summary>
    public class Component_CSNET_Script_OBSOLETE : Component_GenericScript_OBSOLETE
    {
        public Component_CSNET_Script_OBSOLETE()
            : base("C# Script (Legacy)", "C#", "A C#.NET scriptable component")
        {
        }

        /// <summary>
        /// A new list is built on each read; the null hint comes first, and a separator splits it
        /// from the value hints.
        /// </summary>
        protected override List<IGH_TypeHint> AvailableTypeHints => new List<IGH_TypeHint>
        {
            new GH_NullHint(),
            new GH_HintSeparator(),
            new GH_BooleanHint_CS(),
            new GH_IntegerHint_CS(),
            new GH_DoubleHint_CS(),
            new GH_StringHint_CS(),
            new GH_DateTimeHint(),
            new GH_ColorHint(),
            new GH_GuidHint(),
        };

        protected override CompilerResults CompileSource(string source)
        {
            return new CSharpCodeProvider().CompileAssemblyFromSource(CompilerParams(), source);
        }

        /// <summary>
        /// Fills the C# template: the references' usings, the RunScript signature, the script and
        /// additional code, and the input and output plumbing. Output 0 is the text output, so the
        /// script's outputs start at 1.
        /// </summary>
        protected override string CreateSource(ScriptSource script)
        {
            if (script == null)
                throw new ArgumentNullException(nameof(script));

            // Every input must be a Param_ScriptVariable; Cast throws on any other parameter kind.
            var inputs = Params.Input.Cast<Param_ScriptVariable>().ToList();
            var outputs = Params.Output.Skip(1).ToList();
            // For example, a list input x whose hint type name is double, plus an output a, gives
            // the signature "List<double> x, ref object a".
            var arguments = inputs.Select(p => ArgumentType(p) + " " + p.NickName)
                .Concat(outputs.Select(p => "ref object " + p.NickName));
            // Each input's template receives its nickname, its hint type (object when it has no
            // hint) and its zero-based input index; the appended newline keeps each assignment on
            // its own line.
            var assignments = inputs.Select((p, i) => InputTemplate(p)
                .Replace("{7F0A2DDA-D43D}", p.NickName)
                .Replace("{C62D29C7-F213}", p.TypeHint?.TypeName ?? "object")
                .Replace("{C9474A41-931A}", i.ToString()) + Environment.NewLine);
            // Output indices are shifted by one, so with outputs text, a and b, the script outputs
            // a and b are written to indices 1 and 2.
            var results = outputs.Select((p, i) => Resources.CS_OutputParam_Template
                .Replace("{7F0A2DDA-D43D}", p.NickName)
                .Replace("{C9474A41-931A}", (i + 1).ToString()));

            // Only references that exist on disk are loaded, and every namespace found in them
            // becomes its own using line at the top of the source.
            return Resources.CS_Script_Template
                .Replace("{D3221BB2-BFB4}", string.Concat(script.References.Where(System.IO.File.Exists)
                    .SelectMany(r => GH_ScriptComponentUtilities.FindAllNameSpaces(System.Reflection.Assembly.LoadFrom(r)))
                    .Select(n => "using " + n + ";" + Environment.NewLine)))
                .Replace("{C5D44693-359B}", string.Join(", ", arguments))
                .Replace("{661C96CD-DE31}", script.ScriptCode)
                .Replace("{5EFBB44A-673A}", script.AdditionalCode)
                .Replace("{9DA6A9FD-EDED}", string.Concat(assignments))
                .Replace("{64702E61-FE2B}", string.Concat(outputs.Select(p => string.Format("  object {0} = null;", p.NickName) + Environment.NewLine)))
                .Replace("{1A0040B5-9A3F}", string.Join(", ", inputs.Select(p => p.NickName).Concat(outputs.Select(p => "ref " + p.NickName))))
                .Replace("{04BE4B3A-3ED4}", string.Concat(results));
        }

        private static string ArgumentType(Param_ScriptVariable param)
        {
            // A missing or empty hint type name falls back to object, and the access then wraps
            // it: list access gives List<T>, tree access gives DataTree<T>, and item access leaves
            // the type bare.
            string type = string.IsNullOrEmpty(param.TypeHint?.TypeName) ? "object" : param.TypeHint.TypeName;
            switch (param.Access)
            {
                case GH_ParamAccess.list:
                    return "List<" + type + ">";
                case GH_ParamAccess.tree:
                    return "DataTree<" + type + ">";
                default:
                    return type;
            }
        }

        /// <summary>
        /// Picks the input template by access; item access and any other value use the item
        /// template.
        /// </summary>
        private static string InputTemplate(Param_ScriptVariable param)
        {
            switch (param.Access)
            {
                case GH_ParamAccess.list:
                    return Resources.CS_InputParamList_Template;
                case GH_ParamAccess.tree:
                    return Resources.CS_InputParamTree_Template;
                default:
                    return Resources.CS_InputParamItem_Template;
            }
        }

        protected override string DefaultCode => "    //your code here…";

        protected override Bitmap Icon => Resources.CS_24x24;

        public override Guid ComponentGuid => new Guid("{F5E3456B-DCFC-4faa-AC4E-7804CB75EE6D}");

        protected override string SourceCodeDialogTitle => "C# Source code output";

        protected override string SourceCodeFileFilter => "C# code (*.cs)|*.cs";

        protected override string SourceCodeProductName => "C#";

        protected override GH_ScriptLanguage Language => GH_ScriptLanguage.CSharp;
    }
}
