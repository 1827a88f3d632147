/*
 * Compiles user-written script source into a temporary assembly and runs it as the body of a
 * Grasshopper component with a variable number of inputs and outputs. On each solve,
 * EnsureScriptAssembly asks CreateType for a compiled type, and CreateType recompiles only while
 * m_assembly_expired is set. SolveInstance then turns every input into a plain object, list or
 * tree and hands them to the script instance. Editing code, changing references, renaming or
 * re-hinting parameters, and reading from file all set m_assembly_expired, and most of these paths
 * also expire the solution. Derived classes supply the language-specific source generation and
 * compilation through CreateSource and CompileSource.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Documentation;
using Grasshopper.GUI;
using Grasshopper.GUI.Script;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Runtime;
using System.Linq;
using Rhino.FileIO;

namespace ScriptComponents
{
    /// <summary>
    /// Base for script components: the first output is reserved for text messages and errors, and
    /// every other input and output is user-managed through IGH_VarParamComponent.
    /// </summary>
    public abstract class Component_GenericScript_OBSOLETE : GH_Component, IGH_VarParamComponent
    {
        #region Members
        /// <summary>
        /// Shared by every instance in the process, so the language cursor is attached at most once
        /// for all script components, not once per component.
        /// </summary>
        static Boolean static_SetCursor_bFirstTime = true;
        /// <summary>
        /// Holds the user's script body, additional code and referenced assembly paths; it is
        /// written and read by Write and Read.
        /// </summary>
        internal ScriptSource m_script;
        /// <summary>
        /// Compiled type looked up by the name "Script_Instance"; null whenever there is no code or
        /// compilation failed.
        /// </summary>
        internal Type m_assembly_type = null;
        /// <summary>
        /// Starts true so the first solve always compiles; CreateType clears it before compiling,
        /// so a failed compile is not retried until something sets it again.
        /// </summary>
        internal Boolean m_assembly_expired = true;
        /// <summary>
        /// Created lazily from m_assembly_type and discarded whenever a recompile begins.
        /// </summary>
        internal IGH_ScriptInstance m_assembly_instance = null;
        /// <summary>
        /// Placeholder source supplied by the derived class; code equal to this counts as "no code"
        /// throughout.
        /// </summary>
        protected abstract string DefaultCode { get; }
        #endregion

        #region Constrution/Destruction

        /// <summary>
        /// Registers the component under category "Maths", subcategory "Script", and starts with
        /// the default code and empty additional code.
        /// </summary>
        protected Component_GenericScript_OBSOLETE(string sName, string sAbbreviation, string sDescription)
          : base(sName, sAbbreviation, sDescription, "Maths", "Script")
        {
            m_script = new ScriptSource();
            m_script.ScriptCode = DefaultCode;
            m_script.AdditionalCode = string.Empty;
        }

        /// <summary>
        /// Replaces the default attributes with GenericScriptAttributes bound to this component.
        /// </summary>
        public override void CreateAttributes()
        {
            m_attributes = new GenericScriptAttributes(this);
        }
        #endregion

        #region Solution methods

        #region Instance creation
        /// <summary>
        /// Leaves m_assembly_instance usable or null; SolveInstance skips the run when it is null.
        /// With default or empty code it warns and resets the type and instance, and with the
        /// expired flag set the next real code forces a compile.
        /// </summary>
        private void EnsureScriptAssembly()
        {
            if (m_script.ScriptCode.Equals(DefaultCode))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No code supplied");
                m_assembly_expired = true;
                m_assembly_type = null;
                m_assembly_instance = null;
                return;
            }

            if (string.IsNullOrEmpty(m_script.ScriptCode))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No code supplied");
                m_assembly_expired = true;
                m_assembly_type = null;
                m_assembly_instance = null;
                return;
            }

            // A false result means compilation errors were already reported; any previous instance
            // was cleared by CreateType.
            if (!CreateType(m_script))
                return;

            // CreateType returns true with a null type when both code fields are empty, so there
            // is nothing to instantiate.
            if (m_assembly_type == null)
            {
                m_assembly_instance = null;
                return;
            }

            // An existing instance is reused across solves until CreateType clears it on
            // recompile.
            if (m_assembly_instance == null)
            {
                object instance = Activator.CreateInstance(m_assembly_type);
                if (instance == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Script instance is a null reference");
                    return;
                }
                m_assembly_instance = (IGH_ScriptInstance)instance;
            }
        }
        #endregion

        #region Main script instance solution

        /// <summary>
        /// Called once per iteration; compilation normally happens only on the first call after an
        /// expiry because of the cached flag in CreateType.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Keeps the framework's gap logic away from the text output at index 0, which is
            // filled only on errors.
            DA.DisableGapLogic(0);

            // Make sure we have an instance of our script object.
            EnsureScriptAssembly();
            if (m_assembly_instance == null) return;

            // Builds one entry per input in input order, shaped by access mode: item gives a
            // single cast object, list a List<object>, tree a DataTree<object>.
            var Variables = new List<object>(Params.Input.Count);
            for (int i = 0; i <= Params.Input.Count - 1; i++)
            {
                if (Params.Input[i].Access == GH_ParamAccess.item)
                    Variables.Add(GetItemFromParameter(DA, i));
                else if (Params.Input[i].Access == GH_ParamAccess.list)
                    Variables.Add(GetListFromParameter(DA, i));
                else if (Params.Input[i].Access == GH_ParamAccess.tree)
                    Variables.Add(GetTreeFromParameter(DA, i));
            }

            // Exceptions thrown by user code are caught here so the solve continues and the
            // failure shows up as both output text and an error balloon.
            try
            {
                m_assembly_instance.InvokeRunScript(this, Instances.ActiveRhinoDoc, DA.Iteration, Variables, DA);
            }
            catch (Exception ex)
            {
                // Requesting file info lets the trace read line numbers from the debug symbols
                // emitted by CompilerParams.
                StackTrace trace = new StackTrace(ex, true);

                // A trace with no frames has no line to report, so only the message is used.
                if (trace.FrameCount == 0)
                {
                    DA.SetData(0, string.Format("error: {0} (no line number, sorry)", ex.Message));
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
                }
                else
                {
                    // The top frame is where the exception was thrown; its line number is
                    // reported, and it reads 0 if no symbols matched.
                    StackFrame frame = trace.GetFrame(0);
                    DA.SetData(0, string.Format("error: {0} (line: {1})", ex.Message, frame.GetFileLineNumber()));
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("{0} (line: {1})", ex.Message, frame.GetFileLineNumber()));
                }
            }
        }

        /// <summary>
        /// Looks up the type hint of the input at this index; every input is assumed to be a
        /// Param_ScriptVariable, as ConstructVariable creates.
        /// </summary>
        private object TypeCast(IGH_Goo data, int index)
        {
            Param_ScriptVariable p = (Param_ScriptVariable)Params.Input[index];
            return TypeCast(data, p.TypeHint);
        }
        /// <summary>
        /// A null goo gives null; without a hint the goo's script value is returned as is; with a
        /// hint the result is whatever the hint's Cast writes to its out argument.
        /// </summary>
        private object TypeCast(IGH_Goo data, IGH_TypeHint hint)
        {
            if (data == null)
                return null;
            if (hint == null)
                return data.ScriptVariable();

            object value = data.ScriptVariable();
            object rc = null;
            hint.Cast(value, out rc);
            return rc;
        }
        /// <summary>
        /// Reads the single item as untyped goo so the type hint alone decides the final
        /// conversion.
        /// </summary>
        private object GetItemFromParameter(IGH_DataAccess DA, int index)
        {
            IGH_Goo gh = null;
            DA.GetData<IGH_Goo>(index, ref gh);
            return TypeCast(gh, index);
        }
        /// <summary>
        /// Each list element is converted with the same hint; an empty input gives an empty list,
        /// not null.
        /// </summary>
        private object GetListFromParameter(IGH_DataAccess DA, int index)
        {
            var gh_list = new List<IGH_Goo>();
            DA.GetDataList<IGH_Goo>(index, gh_list);

            // The hint is fetched once here rather than per element as in the item path.
            var hint = ((Param_ScriptVariable)Params.Input[index]).TypeHint;
            var rc = new List<object>();
            for (int i = 0; i <= gh_list.Count - 1; i++)
                rc.Add(TypeCast(gh_list[i], hint));
            return rc;
        }
        /// <summary>
        /// Rebuilds the input as a DataTree&lt;object&gt; that keeps every branch path, converting
        /// each item with the input's hint.
        /// </summary>
        private object GetTreeFromParameter(IGH_DataAccess DA, int index)
        {
            var gh_tree = new GH_Structure<IGH_Goo>();
            DA.GetDataTree<IGH_Goo>(index, out gh_tree);

            var hint = ((Param_ScriptVariable)Params.Input[index]).TypeHint;
            var rc = new DataTree<object>();
            // Branch i pairs with path i; an empty branch is still added under its path, so the
            // tree keeps the same path layout.
            for (int i = 0; i <= gh_tree.PathCount - 1; i++)
            {
                GH_Path p = gh_tree.get_Path(i);
                var list = gh_tree.Branches[i];
                var nl = new List<object>();
                for (int j = 0; j <= list.Count - 1; j++)
                    nl.Add(TypeCast(list[j], hint));
                rc.AddRange(nl, p);
            }

            return rc;
        }
        #endregion

        #endregion

        #region Variable parameter support

        /// <summary>
        /// Derived classes override this to offer type hints; the base returns a new empty list on
        /// each call.
        /// </summary>
        protected virtual List<IGH_TypeHint> AvailableTypeHints
        {
            get { return new List<IGH_TypeHint>(); }
        }
        /// <summary>
        /// Marks the assembly for recompile on a nickname change, a data-mapping change, or the
        /// custom "hint_changed" event, which arrives with Type cast to int.MaxValue; the event
        /// does not itself expire the solution.
        /// </summary>
        private void ParamChanged(IGH_DocumentObject sender, GH_ObjectChangedEventArgs e)
        {
            if (e.Type == GH_ObjectEventType.NickName) m_assembly_expired = true;
            if ((int)e.Type == int.MaxValue)
            {
                if (e.CustomType == "hint_changed") m_assembly_expired = true;
            }
            if (e.Type == GH_ObjectEventType.DataMapping) m_assembly_expired = true;
        }
        /// <summary>
        /// Starts with two script inputs nicknamed "x" and "y".
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            IGH_Param x = ConstructVariable(GH_VarParamSide.Input, "x");
            IGH_Param y = ConstructVariable(GH_VarParamSide.Input, "y");
            pManager.AddParameter(x);
            pManager.AddParameter(y);
        }
        /// <summary>
        /// Output 0 is the fixed text stream that collects compile and run errors; "A" is the first
        /// user output.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Output", "out", "Print, Reflect and Error streams", GH_ParamAccess.item);
            IGH_Param A = ConstructVariable(GH_VarParamSide.Output, "A");
            pManager.AddParameter(A);
        }
        public bool IsInputVariable { get { return true; } }
        public bool IsOutputVariable { get { return true; } }
        /// <summary>
        /// Only output 0 is locked; every input and every other output can be added or removed.
        /// </summary>
        public bool IsVariableParam(GH_VarParamEventArgs e)
        {
            if (e.Side == GH_VarParamSide.Output && e.Index == 0) return false;
            return true;
        }
        /// <summary>
        /// Derives the display name and description from the nickname, so "x" becomes "Variable x"
        /// and "Script Variable x". Optional lets the component solve with no data on this input.
        /// </summary>
        private void FixInputParameter(Param_ScriptVariable nparam)
        {
            nparam.Name = string.Format("Variable {0}", nparam.NickName);
            nparam.Description = string.Format("Script Variable {0}", nparam.NickName);
            nparam.AllowTreeAccess = true;
            nparam.Optional = true;
            nparam.ShowHints = true;
            nparam.Hints = AvailableTypeHints;
        }
        /// <summary>
        /// For nickname "A" this yields "Result A" and "Output parameter A".
        /// </summary>
        private void FixOutputParameter(IGH_Param nparam)
        {
            nparam.Name = string.Format("Result {0}", nparam.NickName);
            nparam.Description = string.Format("Output parameter {0}", nparam.NickName);
        }
        /// <summary>
        /// Used by the variable-parameter manager, which names the parameter afterwards, so the
        /// names built here are refreshed in ParametersModified. Subscribing to ObjectChanged ties
        /// later renames and hint changes to recompilation.
        /// </summary>
        public IGH_Param ConstructVariable(GH_VarParamEventArgs e)
        {
            if (e.Side == GH_VarParamSide.Input)
            {
                var rc = new Param_ScriptVariable();
                rc.ObjectChanged += ParamChanged;
                FixInputParameter(rc);
                return rc;
            }
            else if (e.Side == GH_VarParamSide.Output)
            {
                var rc = new Param_GenericObject();
                rc.ObjectChanged += ParamChanged;
                FixOutputParameter(rc);
                return rc;
            }
            else return null;
        }
        /// <summary>
        /// Same as the overload above but sets the nickname before FixInputParameter or
        /// FixOutputParameter, so the derived names are right at once.
        /// </summary>
        public IGH_Param ConstructVariable(GH_VarParamSide side, string param_nickname)
        {
            if (side == GH_VarParamSide.Input)
            {
                var rc = new Param_ScriptVariable();
                rc.ObjectChanged += ParamChanged;
                rc.NickName = param_nickname;
                FixInputParameter(rc);
                return rc;
            }
            else if (side == GH_VarParamSide.Output)
            {
                var rc = new Param_GenericObject();
                rc.ObjectChanged += ParamChanged;
                rc.NickName = param_nickname;
                FixOutputParameter(rc);
                return rc;
            }
            return null;
        }
        /// <summary>
        /// New inputs get names drawn from "xyzuvw" and new outputs from "ABCDEF", each with a
        /// stack depth of 4.
        /// </summary>
        public void ManagerConstructed(GH_VarParamSide side, Grasshopper.GUI.GH_VariableParameterManager manager)
        {
            switch (side)
            {
                case GH_VarParamSide.Input:
                    GH_StringPattern xpattern = new GH_StringPattern();
                    xpattern.StackDepth = 4;
                    xpattern.SetCharPool("xyzuvw");
                    manager.NameConstructor = xpattern;
                    break;
                case GH_VarParamSide.Output:
                    GH_StringPattern apattern = new GH_StringPattern();
                    apattern.StackDepth = 4;
                    apattern.SetCharPool("ABCDEF");
                    manager.NameConstructor = apattern;
                    break;
            }
        }
        /// <summary>
        /// Runs after the user adds, removes or renames parameters; it refreshes names and hints
        /// and always expires the assembly.
        /// </summary>
        public void ParametersModified(GH_VarParamSide side)
        {
            switch (side)
            {
                case GH_VarParamSide.Input:
                    {
                        foreach (Param_ScriptVariable par in Params.Input)
                            FixInputParameter(par);
                        break;
                    }
                case GH_VarParamSide.Output:
                    {
                        // Starts at 1 so the fixed text output keeps its own name.
                        for (int i = 1; i <= Params.Output.Count - 1; i++)
                            FixOutputParameter(Params.Output[i]);
                        break;
                    }
            }

            // Changing the parameter set always forces a recompile.
            m_assembly_expired = true;
        }
        #endregion

        #region Assembly creation
        /// <summary>
        /// Compiles only when m_assembly_expired is set; otherwise it returns true and keeps the
        /// cached type. Errors and warnings go both to runtime messages and to output 0, and false
        /// means there is no usable type.
        /// </summary>
        private bool CreateType(ScriptSource s_code)
        {
            // Fast path taken on every solve after a successful or failed compile until something
            // expires the assembly again.
            if (!m_assembly_expired) return true;

            Params.Output[0].ClearData();
            m_assembly_type = null;
            m_assembly_instance = null;
            // The flag is cleared before compiling, so a failing compile is not repeated on every
            // solve.
            m_assembly_expired = false;

            // No code?
            if (string.IsNullOrEmpty(s_code.ScriptCode) && string.IsNullOrEmpty(s_code.AdditionalCode))
                return true;

            // Registers each referenced path with the resolver so the compiled script can find
            // those assemblies when it loads them.
            if (m_script.References != null)
            {
                foreach (string position in m_script.References)
                    AssemblyResolver.AddSearchFile(position);
            }

            // The generated source carries marker tags used by the editor; they are stripped
            // before compiling.
            string source = CreateSource(s_code);
            source = RemoveTemplateTags(source);
            CompilerResults result = CompileSource(source);

            // When errors match the Plane axis patterns and the user accepts the rewrite, the code
            // is changed in place and compiled again from scratch by setting the flag and
            // recursing.
            if (result.Errors.Count > 0 && AttemptFixRhinoGeometryPlaneSDKBreak(result, s_code))
            {
                m_assembly_expired = true;
                return CreateType(s_code);
            }

            // Count includes warnings, so warnings are reported even when compilation succeeds.
            if (result.Errors.Count > 0)
            {
                int line_number = -1;
                foreach (CompilerError error in result.Errors)
                {
                    // Messages starting with "Assuming assembly reference" are skipped entirely.
                    if (error.ErrorText.StartsWith("Assuming assembly reference", StringComparison.OrdinalIgnoreCase))
                        continue;

                    var lines = GH_CodeBlocks.StringSplit("\r\n", error.ErrorText);
                    var level = GH_RuntimeMessageLevel.Error;
                    var mask = "Error: {0}";
                    if (error.IsWarning)
                    {
                        level = GH_RuntimeMessageLevel.Warning;
                        mask = "Warning: {0}";
                    }
                    mask += string.Format(" (line {0})", error.Line);

                    foreach (string line in lines)
                    {
                        AddRuntimeMessage(level, string.Format(mask, line));
                        line_number += 1;
                        // All messages share branch {0}; line_number starts at -1 so the first
                        // message lands at index 0, the second at 1, and so on.
                        Params.Output[0].AddVolatileData(new GH_Path(0), line_number, string.Format(mask, line));
                    }
                }
            }

            // HasErrors ignores warnings, so a compile with warnings only still loads its
            // assembly.
            if (result.Errors.HasErrors)
            {
                m_assembly_type = null;
                m_assembly_instance = null;
                return false;
            }

            // CompiledAssembly is read from the temporary file written by CompileSource.
            Assembly assembly = result.CompiledAssembly;

            if (assembly == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Assembly could not be compiled");
                m_assembly_type = null;
                m_assembly_instance = null;
                return false;
            }

            // The generated source must declare a class named "Script_Instance"; any other name
            // fails here.
            m_assembly_type = assembly.GetType("Script_Instance");

            if (m_assembly_type == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Custom type could not be found in assembly");
                m_assembly_type = null;
                m_assembly_instance = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds compiler settings writing a uniquely named DLL into the temp folder with debug
        /// information, which supplies the line numbers reported in SolveInstance. The reference
        /// list covers Grasshopper, GH_IO, RhinoCommon and the common framework assemblies.
        /// </summary>
        protected CompilerParameters CompilerParams()
        {
            var cp = new CompilerParameters();
            // A fresh GUID per compile gives every build its own file name in the temp folder.
            cp.OutputAssembly = Path.GetTempPath() + Guid.NewGuid().ToString() + ".dll";
            cp.GenerateExecutable = false;
            cp.GenerateInMemory = false;
            cp.IncludeDebugInformation = true;
            cp.TreatWarningsAsErrors = false;
            cp.WarningLevel = 4;

            // Assemblies
            cp.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(Instances)).Location);
            cp.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(GH_IO.GH_ISerializable)).Location);
            cp.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(RhinoApp)).Location);
            cp.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(Uri)).Location);
            cp.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(Activator)).Location);
            cp.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(System.Xml.Formatting)).Location);
            cp.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(System.Drawing.Color)).Location);
            cp.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(System.Data.ConflictOption)).Location);
            cp.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(System.Windows.Forms.Appearance)).Location);
            cp.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(Microsoft.VisualBasic.AppWinStyle)).Location);
            cp.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(System.Xml.Linq.XText)).Location);
            cp.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(System.Linq.IQueryable)).Location);
            cp.ReferencedAssemblies.Add(Assembly.GetAssembly(typeof(ObjCRuntime.Runtime)).Location);

            // User references that do not exist are skipped silently.
            if (m_script.References != null)
            {
                foreach (string dllFile in m_script.References)
                {
                    if (File.Exists(dllFile))
                    {
                        try
                        {
                            // A reference is added only after it loads; one that throws is
                            // reported through Tracing.Assert and left out.
                            Assembly.LoadFile(dllFile);
                            cp.ReferencedAssemblies.Add(dllFile);
                        }
                        catch (Exception ex)
                        {
                            Tracing.Assert(new Guid("{800AF1E3-DFA1-420a-BA06-A7E1A5CEF8F4}"), "Referenced Assembly failed to load: " + dllFile, ex);
                        }
                    }
                }
            }

            return cp;
        }

        /// <summary>
        /// Derived classes compile with their own language provider, normally using CompilerParams.
        /// </summary>
        protected abstract CompilerResults CompileSource(string source);
        /// <summary>
        /// Derived classes wrap the user code into a complete source file; its marker tags are read
        /// by DisplaySourceEditor and removed by RemoveTemplateTags.
        /// </summary>
        protected abstract string CreateSource(ScriptSource code);

        protected virtual GH_ScriptLanguage Language { get { return Grasshopper.GUI.Script.GH_ScriptLanguage.NotSpecified; } }

        /// <summary>
        /// Returns true only after the user agreed and the code was rewritten; the caller then
        /// recompiles. The collected line numbers serve only to test whether any error matched.
        /// </summary>
        private bool AttemptFixRhinoGeometryPlaneSDKBreak(CompilerResults result, ScriptSource code)
        {
            var li = new List<int>();
            foreach (CompilerError error in result.Errors)
            {
                // StrLikeBinary matches wildcard patterns, so any error text mentioning
                // Rhino.Geometry.Plane followed by "Xaxis", "Yaxis" or "Zaxis" counts.
                if (Grasshopper.StringType.StrLikeBinary(error.ErrorText, "*Rhino.Geometry.Plane*Xaxis*"))
                    li.Add(error.Line);
                else if (Grasshopper.StringType.StrLikeBinary(error.ErrorText, "*Rhino.Geometry.Plane*Yaxis*"))
                    li.Add(error.Line);
                else if (Grasshopper.StringType.StrLikeBinary(error.ErrorText, "*Rhino.Geometry.Plane*Zaxis*"))
                    li.Add(error.Line);
            }

            // No matching error means compile errors are reported the normal way.
            if (li.Count == 0)
                return false;

            // Cancel is the default button; only Yes goes on to the rewrite.
            DialogResult rc = MessageBox.Show("The code inside this component seems to be written for an older version of RhinoCommon which used a different casing for certain properties on the Rhino.Geometry.Plane type. Would you like me to try and fix these problems on my own?", "Rhino SDK breakage", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);
            if (rc != DialogResult.Yes)
                return false;

            this.RecordUndoEvent("SDK-Break auto-fix");
            // The undo record is taken before the code changes. Splitting on both CR and LF with
            // RemoveEmptyEntries drops blank lines, so "a\r\n\r\nb" is joined back as "a\r\nb".
            var scode = code.ScriptCode.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < scode.Length; i++)
                scode[i] = FixRhinoGeometryPlaneSDKBreakLine(scode[i]);

            var acode = code.AdditionalCode.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < acode.Length; i++)
                acode[i] = FixRhinoGeometryPlaneSDKBreakLine(acode[i]);

            code.ScriptCode = string.Join(Environment.NewLine, scode);
            code.AdditionalCode = string.Join(Environment.NewLine, acode);
            return true;
        }
        /// <summary>
        /// Case-sensitive text replacement: "p.Xaxis.Length" becomes "p.XAxis.Length"; lines
        /// without these substrings come back unchanged.
        /// </summary>
        private string FixRhinoGeometryPlaneSDKBreakLine(string line)
        {
            line = line.Replace(".Xaxis", ".XAxis");
            line = line.Replace(".Yaxis", ".YAxis");
            line = line.Replace(".Zaxis", ".ZAxis");
            return line;
        }

        /// <summary>
        /// Removes every occurrence of the six marker tags so the text can be compiled or exported;
        /// the editor relies on the same tags to split blocks.
        /// </summary>
        protected virtual string RemoveTemplateTags(string source)
        {
            source = source.Replace("{5A4F9E75-052F}", string.Empty);
            source = source.Replace("{A212044D-CBBF}", string.Empty);
            source = source.Replace("{9B9317FF-34AE}", string.Empty);
            source = source.Replace("{D62AA8D4-DA59}", string.Empty);
            source = source.Replace("{AC616A7F-4164}", string.Empty);
            source = source.Replace("{5A6A1B50-F4A1}", string.Empty);
            return source;
        }
        #endregion

        #region UI methods

        /// <summary>
        /// Passing false always resets the canvas cursor; passing true attaches a language cursor
        /// only on the first call in the process and only for VB or C#, then flushes pending UI
        /// work.
        /// </summary>
        private void SetCursor(bool activate)
        {
            if (Instances.ActiveCanvas == null) return;
            if (!activate)
            {
                Instances.CursorServer.ResetCursor(Instances.ActiveCanvas);
                return;
            }

            // After the first activation every later activation is ignored because the flag is
            // static.
            if (!static_SetCursor_bFirstTime) return;

            if (Language == Grasshopper.GUI.Script.GH_ScriptLanguage.VisualBasic)
                Instances.CursorServer.AttachCursor(Instances.ActiveCanvas, "GH_VB");
            else if (Language == Grasshopper.GUI.Script.GH_ScriptLanguage.CSharp)
                Instances.CursorServer.AttachCursor(Instances.ActiveCanvas, "GH_CS");

            // Cleared even when no cursor was attached, since Language may be NotSpecified.
            static_SetCursor_bFirstTime = false;
            RhinoApp.Wait();
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar panels.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }
        /// <summary>
        /// A hint is shown only while the code is empty or still the default; otherwise null is
        /// returned.
        /// </summary>
        public override string InstanceDescription
        {
            get
            {
                if (m_script.ScriptCode == DefaultCode || string.IsNullOrEmpty(m_script.ScriptCode))
                    return "No script code. Double click the component to add script source.";
                return null;
            }
        }

        abstract protected string SourceCodeFileFilter { get; }
        abstract protected string SourceCodeDialogTitle { get; }
        abstract protected string SourceCodeProductName { get; }

        /// <summary>
        /// Export Source is enabled only when real code exists. The Closed handler recompiles and
        /// re-solves if anything in the menu expired the assembly.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem edit = GH_DocumentObject.Menu_AppendItem(menu, "Edit Source…", Menu_EditClicked);
            edit.Font = GH_FontServer.NewFont(edit.Font, FontStyle.Bold);
            GH_DocumentObject.Menu_AppendItem(menu, "Export Source…", Menu_SourceCodeClicked, !string.IsNullOrEmpty(m_script.ScriptCode) && m_script.ScriptCode != DefaultCode);
            GH_DocumentObject.Menu_AppendSeparator(menu);
            GH_DocumentObject.Menu_AppendItem(menu, "Referenced Assemblies…", Menu_RefAssembliesClicked);
            GH_DocumentObject.Menu_AppendSeparator(menu);
            menu.Closed += MenuClosed;
        }
        /// <summary>
        /// Skipped when nothing expired; otherwise it autosaves and re-solves so menu-driven
        /// parameter changes take effect.
        /// </summary>
        private void MenuClosed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            if (m_assembly_expired == false) return;
            TriggerAutoSave();
            this.ExpireSolution(true);
        }
        /// <summary>
        /// Only an OK result with changed assemblies replaces the reference list, expires the
        /// assembly and re-solves.
        /// </summary>
        private void Menu_RefAssembliesClicked(object sender, EventArgs e)
        {
            GH_AssemblyBrowser dlg = new GH_AssemblyBrowser();
            dlg.AddAssemblies(m_script.References);
            DialogResult rc = dlg.ShowDialog(Instances.DocumentEditor);
            if (rc != DialogResult.OK)
                return;
            if (dlg.AssembliesChanged == false)
                return;

            // The whole list is replaced, so removals in the dialog are applied too.
            m_script.References.Clear();
            m_script.References.AddRange(dlg.Assemblies);
            m_assembly_expired = true;
            ExpireSolution(true);
        }
        /// <summary>
        /// Writes the full generated source, without marker tags, to a file the user picks and
        /// reports the outcome on the Rhino command line; any write failure shows only a generic
        /// message.
        /// </summary>
        private void Menu_SourceCodeClicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(m_script.ScriptCode))
            {
                MessageBox.Show("no code available", "Source code error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            string source = CreateSource(m_script);
            source = RemoveTemplateTags(source);
            var dlg = new SaveFileDialog();
            dlg.Title = SourceCodeDialogTitle;
            dlg.Filter = SourceCodeFileFilter;
            if (dlg.ShowDialog(Instances.DocumentEditor) == DialogResult.OK)
            {
                try
                {
                    var sw = new System.IO.StreamWriter(dlg.FileName);
                    sw.Write(source);
                    sw.Close();
                    RhinoApp.WriteLine(SourceCodeProductName + " code written to: " + dlg.FileName);
                }
                catch
                {
                    RhinoApp.WriteLine(SourceCodeProductName + " code could not be written...");
                }
            }
        }
        private void Menu_EditClicked(object sender, EventArgs e)
        {
            DisplaySourceEditor();
        }
        /// <summary>
        /// Opens a non-modal editor showing the generated source split into blocks by the marker
        /// tags; edits come back through SourceCodeChanged.
        /// </summary>
        public void DisplaySourceEditor()
        {
            SetCursor(true);

            // Prepare reference assemblies.
            List<GH_CustomReference> old_assemblies = null;
            // References that are empty, missing or fail to load are skipped one by one, so one
            // bad path does not stop the others.
            if (m_script.References != null)
            {
                old_assemblies = new List<GH_CustomReference>();
                foreach (string file in m_script.References)
                {
                    try
                    {
                        if (string.IsNullOrEmpty(file)) continue;
                        if (!File.Exists(file)) continue;

                        var ghasm = new GH_CustomReference();
                        ghasm.Assembly = Assembly.LoadFrom(file);
                        if (ghasm.Assembly == null) continue;
                        old_assemblies.Add(ghasm);
                    }
                    catch
                    {
                    }
                }
            }

            // The editor receives the loaded references, which may be null when no reference list
            // exists.
            var editor = new GH_ScriptEditor(Language, this);
            editor.RegisterAssemblies(old_assemblies);

            var code_blocks = new GH_CodeBlocks();

            // Splitting on Environment.NewLine with None keeps blank lines, so the editor shows
            // the same line layout as the generated source.
            var lines = CreateSource(m_script).Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            bool block_is_visible = false;
            bool block_is_additional = false;
            for (int i = 0; i <= lines.Length - 1; i++)
            {
                string line = lines[i].TrimEnd();
                // Each tag line has its tag removed and is added with true; tags 1 and 3 switch
                // block_is_visible on, tags 2 and 4 switch it off.
                if (line.EndsWith("{5A4F9E75-052F}", StringComparison.OrdinalIgnoreCase))
                {
                    line = line.Replace("{5A4F9E75-052F}", string.Empty);
                    block_is_visible = true;
                    code_blocks.Add(line, true);
                    continue;
                }

                if (line.EndsWith("{A212044D-CBBF}", StringComparison.OrdinalIgnoreCase))
                {
                    line = line.Replace("{A212044D-CBBF}", string.Empty);
                    block_is_visible = false;
                    code_blocks.Add(line, true);
                    continue;
                }

                if (line.EndsWith("{9B9317FF-34AE}", StringComparison.OrdinalIgnoreCase))
                {
                    line = line.Replace("{9B9317FF-34AE}", string.Empty);
                    block_is_visible = true;
                    code_blocks.Add(line, true);
                    continue;
                }

                if (line.EndsWith("{D62AA8D4-DA59}", StringComparison.OrdinalIgnoreCase))
                {
                    line = line.Replace("{D62AA8D4-DA59}", string.Empty);
                    block_is_visible = false;
                    code_blocks.Add(line, true);
                    continue;
                }

                // Tags 5 and 6 open and close a stretch that is not shown at all: the tag lines
                // themselves and everything between them are left out.
                if (line.EndsWith("{AC616A7F-4164}", StringComparison.OrdinalIgnoreCase))
                {
                    line = line.Replace("{AC616A7F-4164}", string.Empty);
                    block_is_additional = true;
                    continue;
                }
                if (line.EndsWith("{5A6A1B50-F4A1}", StringComparison.OrdinalIgnoreCase))
                {
                    line = line.Replace("{5A6A1B50-F4A1}", string.Empty);
                    block_is_additional = false;
                    continue;
                }

                // Ordinary lines pass the inverse of block_is_visible, so lines between an opening
                // and a closing tag get false and all other lines get true.
                if (!block_is_additional)
                    code_blocks.Add(line, !block_is_visible);
            }

            editor.SetSourceCode(code_blocks);
            editor.FocusOnSource();
            editor.CenterFormOnCursor(true);

            editor.SourceCodeChanged += SourceCodeChanged;

            SetCursor(false);
            editor.Show(Instances.DocumentEditor);
        }
        /// <summary>
        /// Unsubscribes first so one editor session raises this at most once; it reads mutable
        /// blocks 0 and 1 as script and additional code and closes the editor. Nothing happens if
        /// both texts match the stored code exactly.
        /// </summary>
        private async void SourceCodeChanged(GH_ScriptEditor sender)
        {
            sender.SourceCodeChanged -= SourceCodeChanged;
            var src = await sender.GetSourceCodeAsync();
            var code_block = src.GetMutableCodeBlock(0);
            var add_block = src.GetMutableCodeBlock(1);
            string final_code = string.Empty;
            if (code_block != null)
                final_code = string.Join(Environment.NewLine, code_block);
            string final_add = string.Empty;
            if (add_block != null)
                final_add = string.Join(Environment.NewLine, add_block);

            // The editor is hidden and closed, and pending UI messages are pumped, before the
            // document is changed.
            sender.Visible = false;
            sender.Close();
            Application.DoEvents();

            // Ordinal comparison, so even whitespace or letter-case edits count as a change.
            if (m_script.ScriptCode.Equals(final_code, StringComparison.Ordinal) && m_script.AdditionalCode.Equals(final_add, StringComparison.Ordinal))
                return;

            // Autosave and undo are recorded before the fields change, so undo restores the
            // previous code.
            TriggerAutoSave(default(GH_AutoSaveTrigger));
            RecordUndoEvent("Code change");
            m_script.ScriptCode = final_code;
            m_script.AdditionalCode = final_add;
            m_assembly_expired = true;
            ExpireSolution(true);
        }
        #endregion

        #region Serialization methods

        /// <summary>
        /// The script is written before the base data, the same order Read uses.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            m_script.Write(writer);
            return base.Write(writer);
        }
        /// <summary>
        /// Loaded code has never been compiled in this session, so the assembly is always marked
        /// expired.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            m_script.Read(reader);
            // Empty stored code becomes DefaultCode, so the default-code checks treat it as "no
            // code".
            if (string.IsNullOrEmpty(m_script.ScriptCode))
                m_script.ScriptCode = DefaultCode;
            m_assembly_expired = true;
            return base.Read(reader);
        }
        #endregion
    }
}
