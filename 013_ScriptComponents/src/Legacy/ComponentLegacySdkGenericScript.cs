/*
 * Hosts user-written script code in a Grasshopper component: a derived class wraps the stored
 * source into a full program, it is compiled to a temporary assembly, and a type named
 * Script_Instance is created and run once per solve iteration. SolveInstance calls CreateType,
 * which recompiles only while m_assembly_expired is set. The source editor, the
 * referenced-assemblies dialog and legacy file reading set that flag and expire the solution to
 * force a rebuild. Output 0 is a fixed text stream for compiler and runtime errors. The remaining
 * inputs and outputs are user-editable variable parameters.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.CodeDom.Compiler;
using System.Xml;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Attributes;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Script;
using GH_IO.Serialization;
using Rhino.Geometry;
using System.Diagnostics;

namespace ScriptComponents.Legacy
{
    /// <summary>
    /// Base for script components in one language. Derived classes supply the default code, the
    /// source template and the compiler; this class handles the parameters, the compile caching,
    /// running the script, the editor round trip and serialization.
    /// </summary>
    public abstract class ComponentLegacySdkGenericScript : GH_Component, IGH_VarParamComponent
    {
        /// <summary>
        /// Holds the user's main code (_source), the extra code block (_extra) and the referenced
        /// assembly paths (_references); every compile, editor session and save reads from it.
        /// </summary>
        protected ScriptUserData m_script;
        /// <summary>
        /// Created lazily in SolveInstance and reused across iterations. CreateType sets it back to
        /// null whenever a new compile starts.
        /// </summary>
        protected IGH_ScriptInstance m_script_instance;
        /// <summary>
        /// The Script_Instance type found in the last compiled assembly. It is null when there is
        /// no code or the last compile failed.
        /// </summary>
        protected Type m_script_type;

        /// <summary>
        /// Shared by every instance of every derived class. After the first activating call to
        /// SetCursor, later activating calls return before attaching a cursor.
        /// </summary>
        static private bool static_SetCursor_bFirstTime = true;

        /// <summary>
        /// Placeholder source. When _source equals this text it counts as "no code", which drives
        /// the warnings, the description text and whether Export Source is enabled.
        /// </summary>
        protected abstract string DefaultCode { get; }
        protected abstract CompilerResults CompileSource(string source);
        /// <summary>
        /// Builds the full compilable program from the user data. The result carries marker tags
        /// that DisplaySourceEditor uses to split it and that RemoveTemplateTags strips before
        /// compiling.
        /// </summary>
        protected abstract string CreateSource(ScriptUserData code);

        protected abstract string SourceCodeFileFilter { get; }
        protected abstract string SourceCodeDialogTitle { get; }
        protected abstract string SourceCodeProductName { get; }

        
        /// <summary>
        /// True means the next SolveInstance must recompile. It starts true so the first solve
        /// builds the assembly.
        /// </summary>
        protected bool m_assembly_expired = true;
        /// <summary>
        /// Starts with the default code and an empty extra block, so a new component shows the "no
        /// code" warning until it is edited.
        /// </summary>
        protected ComponentLegacySdkGenericScript(string sName, string sAbbreviation, string sDescription)
        :
        base( sName,sAbbreviation,sDescription,"Maths","Script")
        {
            m_script = new ScriptUserData();
            m_script._source = DefaultCode;
            m_script._extra = string.Empty;
        }

        #region Adding attributes

        public override void CreateAttributes()
        {
            m_attributes = new DotNetGenericScriptComponentAttributes(this);
        }

        #endregion

        #region parameters


        /// <summary>
        /// Starts with two variable script inputs, x and y, built through the same path as
        /// user-added ones so they get the same description, optional flag and type hints.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            IGH_Param x = this.ConstructVariable(GH_VarParamSide.Input, "x");
            IGH_Param y = this.ConstructVariable(GH_VarParamSide.Input, "y");
            pManager.AddParameter(x);
            pManager.AddParameter(y);
        }

        /// <summary>
        /// Index 0 is the fixed text output that CreateType and the exception handler write
        /// messages into; A is the first variable output. IsVariableParam and ParametersModified
        /// both rely on this order.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Output", "out", "Print, Reflect and Error streams", GH_ParamAccess.item);
            IGH_Param A = this.ConstructVariable(GH_VarParamSide.Output, "A");
            pManager.AddParameter(A);
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }


        #endregion

        
        /// <summary>
        /// Returns a hint only while the code is empty or still the default; otherwise null.
        /// </summary>
        public override string InstanceDescription
        {
            get
            {
                if (m_script._source == DefaultCode || string.IsNullOrEmpty(m_script._source))
                {
                    return "No script code. Double click the component to add script source.";
                }
                else
                    return null;
            }
        }

        //Solve instance
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Turns off gap logic for output 0, the text stream.
            DA.DisableGapLogic(0);

            // Both early returns mark the assembly expired so that real code, once supplied, is
            // compiled rather than skipped by the cache in CreateType.
            if (m_script._source.Equals(DefaultCode))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No code supplied");
                m_assembly_expired = true;
                return;
            }

            //No code supplied
            if (string.IsNullOrEmpty(m_script._source))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No code supplied");
                m_assembly_expired = true;
                return;
            }

            //Create type from assembly
            if (!CreateType(m_script))
                return;

            //Success?
            if (m_script_type == null)
                return;

            //Create instance of type
            if (m_script_instance == null)
            {
                object instance = Activator.CreateInstance(m_script_type);
                if (instance == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Script instance is a null reference");
                    return;
                }
                m_script_instance = (IGH_ScriptInstance)instance;
            }

            //Get input data
            List<object> inputs = new List<object>(Params.Input.Count);
            // Builds one entry per input, in parameter order. List inputs become a List<object>;
            // item inputs become a single object. Missing data becomes null. Each input is cast to
            // Param_ScriptVariable, so every input must be of that type.
            for (int i = 0; i <= Params.Input.Count - 1; i++)
            {
                if (Params.Input[i].Access == GH_ParamAccess.list)
                {
                    List<IGH_Goo> data = new List<IGH_Goo>();
                    DA.GetDataList(i, data);
                    if (data == null)
                        inputs.Add(null);
                    else
                    {
                        List<object> inner = new List<object>();
                        // When the parameter has a type hint, each goo's script value is passed
                        // through the hint's Cast; without a hint, the raw script value is used.
                        IGH_TypeHint hint = ((Param_ScriptVariable)Params.Input[i]).TypeHint;
                        foreach (IGH_Goo goo in data)
                        {
                            // Null items are kept as null so list positions still line up with the
                            // incoming data.
                            if (goo == null)
                            {
                                inner.Add(null);
                                continue;
                            }

                            object obj = null;
                            if (hint != null)
                                hint.Cast(goo.ScriptVariable(), out obj);
                            else
                                obj = goo.ScriptVariable();

                            inner.Add(obj);
                        }
                        inputs.Add(inner);
                    }
                }
                else
                {
                    IGH_Goo data = null;
                    DA.GetData(i, ref data);
                    if (data == null)
                        inputs.Add(null);
                    else
                    {
                        object val = null;
                        IGH_TypeHint hint = ((Param_ScriptVariable)Params.Input[i]).TypeHint;
                        if (hint != null)
                            hint.Cast(data.ScriptVariable(), out val);
                        else
                            val = data.ScriptVariable();
                        inputs.Add(val);
                    }
                }
            }

            
            //Invoke RunThisScript method
            try
            {
                // Hands the component, the active Rhino document, the iteration index, the
                // converted inputs and DA to the compiled script, which is responsible for setting
                // its own outputs.
                m_script_instance.InvokeRunScript(this, Instances.ActiveRhinoDoc, DA.Iteration, inputs, DA);
            }
            catch (Exception e)
            {
                // Passing true captures file and line info. Frame 0 is the deepest frame, where
                // the exception was thrown; its line number comes from the debug symbols that
                // CompilerParams requests. With no frames, the message is reported without a line.
                StackTrace st = new StackTrace(e,true);
                if (st.FrameCount == 0)
                {
                    DA.SetData(0, string.Format("error: {0} (no line number, sorry)", e.Message));
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message);
                }
                else
                {
                    StackFrame frame = st.GetFrame(0);
                    DA.SetData(0, string.Format("error: {0} (line: {1})", e.Message, frame.GetFileLineNumber()));
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format("{0} (line: {1})", e.Message, frame.GetFileLineNumber()));
                }
            }
        }

        #region IGH_VarParamComponent Members

        /// <summary>
        /// Type hints offered on every input. Here the list is empty; a derived class can override
        /// it.
        /// </summary>
        protected virtual List<IGH_TypeHint> AvailableTypeHints
        {
            get
            {
                return new List<IGH_TypeHint>();
            }
        }

        public bool IsInputVariable
        {
            get
            {
                return true;
            }
        }
        public bool IsOutputVariable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Only output 0, the message stream, is fixed; every other input and output slot may be
        /// added or removed.
        /// </summary>
        public bool IsVariableParam(GH_VarParamEventArgs e)
        {
            if (e.Side == GH_VarParamSide.Output && e.Index == 0)
                return false;
            return true;
        }
        /// <summary>
        /// Names each input after its nickname, makes it optional so missing data becomes null
        /// instead of stopping the solve, and attaches the type hints.
        /// </summary>
        void FixInputParameter(Param_ScriptVariable nparam)
        {
            nparam.Name = nparam.NickName;
            nparam.Description = string.Format("Script Variable {0}", nparam.NickName);
            nparam.Optional = true;
            nparam.ShowHints = true;
            nparam.Hints = AvailableTypeHints;
        }
        void FixOutputParameter(IGH_Param nparam)
        {
            nparam.Name = nparam.NickName;
            nparam.Description = string.Format("Output parameter {0}", nparam.NickName);
        }

        /// <summary>
        /// Factory used by the variable-parameter UI. Inputs become Param_ScriptVariable and
        /// outputs become Param_GenericObject; any other side yields null.
        /// </summary>
        public IGH_Param ConstructVariable(GH_VarParamEventArgs e)
        {
            if (e.Side == GH_VarParamSide.Input)
            {
                Param_ScriptVariable nparam = new Param_ScriptVariable();
                FixInputParameter(nparam);
                return nparam;
            }
            else if (e.Side == GH_VarParamSide.Output)
            {
                Param_GenericObject nparam = new Param_GenericObject();
                FixOutputParameter(nparam);
                return nparam;
            }
            else
                return null;
        }
        /// <summary>
        /// Same factory with an explicit nickname, used for the default x, y and A parameters and
        /// when rebuilding from a legacy InputCache/OutputCache chunk.
        /// </summary>
        public IGH_Param ConstructVariable(GH_VarParamSide side, string paramNickname)
        {
            if (side == GH_VarParamSide.Input)
            {
                Param_ScriptVariable nparam = new Param_ScriptVariable();
                nparam.NickName = paramNickname;
                FixInputParameter(nparam);
                return nparam;
            }
            else if (side == GH_VarParamSide.Output)
            {
                Param_GenericObject nparam = new Param_GenericObject();
                nparam.NickName = paramNickname;
                FixOutputParameter(nparam);
                return nparam;
            }
            else
                return null;
        }
        /// <summary>
        /// Gives the variable-parameter manager a name generator: new inputs are named from the
        /// pool "xyzuvw" and new outputs from "ABCDEF", matching the defaults x, y and A.
        /// </summary>
        public void ManagerConstructed(GH_VarParamSide side, GH_VariableParameterManager manager)
        {
            switch (side)
            {
                case GH_VarParamSide.Input:
                    {
                        GH_StringPattern pattern = new GH_StringPattern();
                        pattern.StackDepth = 4;
                        pattern.SetCharPool("xyzuvw");
                        manager.NameConstructor = pattern;
                    }
                    break;
                case GH_VarParamSide.Output:
                    {
                        GH_StringPattern pattern = new GH_StringPattern();
                        pattern.StackDepth = 4;
                        pattern.SetCharPool("ABCDEF");
                        manager.NameConstructor = pattern;
                    }
                    break;
            }
        }
        /// <summary>
        /// Re-applies names, descriptions and hints after the user edits parameters. The output
        /// loop starts at 1 so the fixed text output keeps its own name.
        /// </summary>
        public void ParametersModified(GH_VarParamSide side)
        {
            switch (side)
            {
                case GH_VarParamSide.Input:
                    foreach (Param_ScriptVariable var in Params.Input)
                        FixInputParameter(var);
                    break;
                case GH_VarParamSide.Output:
                    for (int i = 1; i <= Params.Output.Count - 1; i++)
                        FixOutputParameter(Params.Output[i]);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Compiles the script only when m_assembly_expired is set; otherwise it returns true and
        /// keeps the cached type. It returns false when compilation fails or the type is missing,
        /// after posting messages.
        /// </summary>
        protected bool CreateType(ScriptUserData sCode)
        {
            if (!m_assembly_expired)
                return true;

            // Clears old messages from the text output before new compiler messages are appended
            // below.
            Params.Output[0].ClearData();

            m_script_type = null;
            m_script_instance = null;
            // The flag is cleared before compiling, so a failed compile is not retried on later
            // solves until something expires it again.
            m_assembly_expired = false;

            // With nothing to compile it reports success with m_script_type left null, and
            // SolveInstance then stops without running anything.
            if (string.IsNullOrEmpty(sCode._source) && string.IsNullOrEmpty(sCode._extra))
                return true;

            // Registers each reference with Rhino's assembly resolver so the compiled script can
            // find those files at run time.
            if (m_script._references != null)
            {
                foreach (string reference in m_script._references)
                    Rhino.Runtime.AssemblyResolver.AddSearchFile(reference);
            }

            string source = CreateSource(sCode);
            source = RemoveTemplateTags(source);
            //Compile code
            CompilerResults res = CompileSource(source);
            //Inspect code results
            if (res.Errors.Count > 0)
            {
                // Running index into output 0, incremented before each add so entries land at 0,
                // 1, 2 and so on. For example, one error split into two lines followed by a
                // one-line warning fills indices 0, 1 and 2.
                int c = -1;
                foreach (CompilerError error in res.Errors)
                {
                    // Messages starting with "Assuming assembly reference" are dropped entirely:
                    // they are neither shown nor counted.
                    if (!error.ErrorText.StartsWith("Assuming assembly reference", StringComparison.OrdinalIgnoreCase))
                    {
                        List<string> lines = GH_CodeBlocks.StringSplit("\r\n", error.ErrorText);
                        GH_RuntimeMessageLevel level = GH_RuntimeMessageLevel.Error;
                        string format = "Error: {0}";
                        if (error.IsWarning)
                        {
                            level = GH_RuntimeMessageLevel.Warning;
                            format = "Warning: {0}";
                        }
                        format += string.Format(" (line {0})", error.Line);

                        foreach (string line in lines)
                        {
                            AddRuntimeMessage(level, string.Format(format, line));
                            c++;
                            Params.Output[0].AddVolatileData(new GH_Path(0), c, string.Format(format, line));
                        }
                    }
                }
            }

            // Warnings alone do not stop the build; only real errors return false here.
            if (res.Errors.HasErrors)
            {
                m_script_type = null;
                m_script_instance = null;
                return false;
            }

            //Load assembly
            Assembly assembly = res.CompiledAssembly;
            if (assembly == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Assembly could not be compiled");
                m_script_type = null;
                m_script_instance = null;
                return false;
            }

            //Ensure that the script type is defined
            m_script_type = assembly.GetType("Script_Instance");
            if (m_script_type == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Custom type could not be found in assembly");
                m_script_type = null;
                m_script_instance = null;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Builds compiler settings that write a debug-enabled DLL to a uniquely named temp file.
        /// It references the Grasshopper, GH_IO, RhinoCommon and core .NET assemblies, plus those
        /// user references that exist on disk and load.
        /// </summary>
        protected CompilerParameters CompilerParams()
        {
            //Compiler options
            CompilerParameters parameters = new CompilerParameters();
            // A new GUID per call gives each compile its own file name, so a recompile does not
            // overwrite an assembly that may already be loaded.
            parameters.OutputAssembly = System.IO.Path.GetTempPath() + Guid.NewGuid().ToString() + ".dll";
            parameters.GenerateExecutable = false;
            parameters.GenerateInMemory = false;
            // Debug symbols are what let the exception handler in SolveInstance report script line
            // numbers.
            parameters.IncludeDebugInformation = true;
            parameters.TreatWarningsAsErrors = false;
            parameters.WarningLevel = 4;

            //Add required defaults
            parameters.ReferencedAssemblies.Add(System.Reflection.Assembly.GetAssembly(typeof(Instances)).Location);
            parameters.ReferencedAssemblies.Add(System.Reflection.Assembly.GetAssembly(typeof(GH_IO.GH_ISerializable)).Location);
            parameters.ReferencedAssemblies.Add(System.Reflection.Assembly.GetAssembly(typeof(Rhino.RhinoApp)).Location);
            parameters.ReferencedAssemblies.Add(System.Reflection.Assembly.GetAssembly(typeof(Uri)).Location);
            parameters.ReferencedAssemblies.Add(System.Reflection.Assembly.GetAssembly(typeof(Activator)).Location);
            parameters.ReferencedAssemblies.Add(System.Reflection.Assembly.GetAssembly(typeof(System.Xml.Formatting)).Location);
            parameters.ReferencedAssemblies.Add(System.Reflection.Assembly.GetAssembly(typeof(System.Drawing.Color)).Location);
            parameters.ReferencedAssemblies.Add(System.Reflection.Assembly.GetAssembly(typeof(System.Data.ConflictOption)).Location);
            parameters.ReferencedAssemblies.Add(System.Reflection.Assembly.GetAssembly(typeof(System.Windows.Forms.Appearance)).Location);
            parameters.ReferencedAssemblies.Add(System.Reflection.Assembly.GetAssembly(typeof(Microsoft.VisualBasic.AppWinStyle)).Location);

            //Add user references
            if (m_script._references != null)
            {
                foreach (string reference in m_script._references)
                {
                    // References whose files are missing are skipped silently. References that
                    // fail to load are reported through Tracing.Assert and left out, so the
                    // compile continues without them.
                    if (!File.Exists(reference))
                        continue;

                    try
                    {
                        if (Assembly.LoadFile(reference) == null)
                            Tracing.Assert(new Guid("{2076F3D4-5316-4c1f-8546-4667B9B1F916}"), "Referenced Assembly failed to load: " + reference);
                        else
                            parameters.ReferencedAssemblies.Add(reference);
                    }
                    catch (Exception ex)
                    {
                        Tracing.Assert(new Guid("{2076F3D4-5316-4c1f-8546-4667B9B1F916}"), "Referenced Assembly failed to load: " + reference, ex);
                    }
                }
            }
            return parameters;
        }

        /// <summary>
        /// Strips the six marker tags from generated source so the compiler and the exported file
        /// never see them. DisplaySourceEditor reads the same tags to split the source into blocks.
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


        

        #region UI methods

        /// <summary>
        /// The Export Source entry is enabled only when there is real, non-default code. The Closed
        /// handler is attached to each newly built menu so changes made from it can trigger a
        /// re-solve.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            ToolStripMenuItem editItem = GH_DocumentObject.Menu_AppendItem(menu, "Edit Source…", Menu_EditClicked);//Append source item
            editItem.Font = GH_FontServer.NewFont(editItem.Font, FontStyle.Bold);
            GH_DocumentObject.Menu_AppendItem(menu, "Export Source…", Menu_SourceCodeClicked, !string.IsNullOrEmpty(m_script._source) && !(m_script._source == DefaultCode)); //Append source code item

            GH_DocumentObject.Menu_AppendSeparator(menu); //Append separator

            GH_DocumentObject.Menu_AppendItem(menu, "Referenced Assemblies…", Menu_RefAssembliesClicked); //Add assemblies item

            GH_DocumentObject.Menu_AppendSeparator(menu); //Append separator

            menu.Closed += new ToolStripDropDownClosedEventHandler(MenuClosed);
        }

        /// <summary>
        /// Re-solves after the menu closes only if something opened from it expired the assembly;
        /// otherwise closing the menu does nothing.
        /// </summary>
        void MenuClosed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            if (m_assembly_expired)
            {
                TriggerAutoSave();
                ExpireSolution(true);
            }
        }

        // for assemblies
        void Menu_RefAssembliesClicked(object sender, EventArgs e)
        {
            GH_AssemblyBrowser ab = new GH_AssemblyBrowser();
            ab.AddAssemblies(m_script._references);
            if (ab.ShowDialog(Instances.DocumentEditor) == DialogResult.OK)
            {
                if (ab.AssembliesChanged)
                {
                    m_script._references = new List<string>(ab.Assemblies);
                    m_assembly_expired = true;
                    ExpireSolution(true);
                }
            }
        }

        /// <summary>
        /// Exports the full generated program with the marker tags stripped. A failure to write is
        /// reported on the Rhino command line instead of being thrown.
        /// </summary>
        void Menu_SourceCodeClicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(m_script._source))
            {
                MessageBox.Show("no code available", "Source code error", MessageBoxButtons.OK, MessageBoxIcon.Information); return;
            }
            string source = CreateSource(m_script);
            source = RemoveTemplateTags(source);

            SaveFileDialog sd = new SaveFileDialog();
            sd.Title = SourceCodeDialogTitle;
            sd.Filter = SourceCodeFileFilter;

            if (sd.ShowDialog(Instances.DocumentEditor) == DialogResult.OK)
            {
                try
                {
                    StreamWriter of = new StreamWriter(sd.FileName);
                    of.Write(source);
                    of.Close();
                    Rhino.RhinoApp.WriteLine(SourceCodeProductName + " code written to: " + sd.FileName);
                }
                catch
                {
                    Rhino.RhinoApp.WriteLine(SourceCodeProductName + " code could not be written...");
                }
            }
        }
        private void Menu_EditClicked(object sender, EventArgs e)
        {
            DisplaySourceEditor();
        }
        /// <summary>
        /// Defaults to the enum's default value. SetCursor attaches a cursor only for VisualBasic
        /// or CSharp, so a derived class sets the language by overriding this.
        /// </summary>
        protected virtual GH_ScriptLanguage Language { get { return default(GH_ScriptLanguage); } }

        /// <summary>
        /// Passing false always resets the canvas cursor. Passing true attaches a language cursor
        /// at most once per process, then calls RhinoApp.Wait.
        /// </summary>
        protected void SetCursor(bool activate)
        {
            if (Instances.ActiveCanvas == null) return;

            if (!activate)
            {
                Instances.CursorServer.ResetCursor(Instances.ActiveCanvas);
                return;
            }
            if (!static_SetCursor_bFirstTime) return;

            if (Language == GH_ScriptLanguage.VisualBasic)
                Instances.CursorServer.AttachCursor(Instances.ActiveCanvas, "GH_VB");
            else if (Language == GH_ScriptLanguage.CSharp)
                Instances.CursorServer.AttachCursor(Instances.ActiveCanvas, "GH_CS");

            static_SetCursor_bFirstTime = false;
            Rhino.RhinoApp.Wait();
        }
        /// <summary>
        /// Opens a non-modal editor on the generated program. The program is split into blocks at
        /// the marker tags, and changes come back through SourceCodeChanged.
        /// </summary>
        public void DisplaySourceEditor()
        {
            SetCursor(true);

            // Each existing reference file is loaded with LoadFrom for the editor's code
            // completion. Empty names, missing files and load exceptions are skipped without a
            // message.
            List<GH_CustomReference> refs = null;
            if (m_script._references != null)
            {
                refs = new List<GH_CustomReference>();
                foreach (string refFileName in m_script._references)
                {
                    try
                    {
                        if (string.IsNullOrEmpty(refFileName))
                            continue;
                        if (!File.Exists(refFileName))
                            continue;

                        GH_CustomReference cref = new GH_CustomReference();
                        cref.Assembly = Assembly.LoadFrom(refFileName);
                        if (cref.Assembly == null)
                            continue;

                        refs.Add(cref);
                    }
                    catch
                    {
                    }

                }
            }

            GH_ScriptEditor editor = new GH_ScriptEditor(Language);
            List<GH_CustomReference> reflist = new List<GH_CustomReference>();
            if (refs != null)
                reflist.AddRange(refs);
            editor.RegisterAssemblies(reflist);

            //Source code
            GH_CodeBlocks sourceBlocks = new GH_CodeBlocks();
            // Splits on Environment.NewLine, so the generated source is expected to use that line
            // ending.
            string[] sourceLines = CreateSource(m_script).Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            // beforeCode and ignore act as switches toggled by lines that end in a marker tag. A
            // tag line is added with its tag removed, except the pair that toggles ignore; those
            // two lines are dropped.
            bool beforeCode = false;
            bool ignore = false;
            for (int i = 0; i < sourceLines.Length; i++)
            {
                string l = sourceLines[i].TrimEnd();
                if (l.EndsWith("{5A4F9E75-052F}", StringComparison.OrdinalIgnoreCase))
                {
                    l = l.Replace("{5A4F9E75-052F}", string.Empty);
                    beforeCode = true;
                    sourceBlocks.Add(l, true);
                }
                else if (l.EndsWith("{A212044D-CBBF}", StringComparison.OrdinalIgnoreCase))
                {
                    l = l.Replace("{A212044D-CBBF}", string.Empty);
                    beforeCode = false;
                    sourceBlocks.Add(l, true);
                }
                else if (l.EndsWith("{9B9317FF-34AE}", StringComparison.OrdinalIgnoreCase))
                {
                    l = l.Replace("{9B9317FF-34AE}", string.Empty);
                    beforeCode = true;
                    sourceBlocks.Add(l, true);
                }
                else if (l.EndsWith("{D62AA8D4-DA59}", StringComparison.OrdinalIgnoreCase))
                {
                    l = l.Replace("{D62AA8D4-DA59}", string.Empty);
                    beforeCode = false;
                    sourceBlocks.Add(l, true);
                }
                else if (l.EndsWith("{AC616A7F-4164}", StringComparison.OrdinalIgnoreCase))
                {
                    l = l.Replace("{AC616A7F-4164}", string.Empty);
                    ignore = true;
                }
                else if (l.EndsWith("{5A6A1B50-F4A1}", StringComparison.OrdinalIgnoreCase))
                {
                    l = l.Replace("{5A6A1B50-F4A1}", string.Empty);
                    ignore = false;
                }
                else if (!ignore)
                {
                    // Lines after a tag that sets beforeCode and before the tag that clears it are
                    // added with flag false; every other kept line gets true. Lines between the
                    // ignore tags are left out.
                    sourceBlocks.Add(l, !beforeCode);
                }

            }
            editor.SetSourceCode(sourceBlocks);
            editor.FocusOnSource();

            SetCursor(false);

            // Subscribed after the source is loaded, so filling the editor does not fire the
            // handler.
            editor.SourceCodeChanged += new GH_ScriptEditor.SourceCodeChangedEventHandler(SourceCodeChanged);

            editor.CenterFormOnCursor(true);
            editor.Show(Grasshopper.Instances.DocumentEditor);
        }
        /// <summary>
        /// Runs when the editor reports a change. Mutable block 0 becomes _source and block 1
        /// becomes _extra, then the editor is closed. Only an actual text change expires the
        /// assembly and re-solves.
        /// </summary>
        async void SourceCodeChanged(GH_ScriptEditor sender)
        {
            // Unsubscribes first so this handler acts at most once per editor window.
            sender.SourceCodeChanged -= new GH_ScriptEditor.SourceCodeChangedEventHandler(SourceCodeChanged);

            TriggerAutoSave(default(GH_AutoSaveTrigger));

            GH_CodeBlocks compBlocks = await sender.GetSourceCodeAsync();
            GH_CodeBlock mblock = compBlocks.GetMutableCodeBlock(0);
            GH_CodeBlock oblock = compBlocks.GetMutableCodeBlock(1);
            // A missing block is treated as empty text rather than leaving the old code in place.
            string mcode = string.Empty;
            if (mblock != null)
                mcode = string.Join(Environment.NewLine, mblock);
            string ocode = string.Empty;
            if (oblock != null)
                ocode = string.Join(Environment.NewLine, oblock);

            sender.Visible = false;
            sender.Close();

            //Wait for UI updates to finish...
            Application.DoEvents();

            // An ordinal comparison of both blocks means any character change, even whitespace,
            // counts as an edit and triggers a recompile.
            if (m_script._source.Equals(mcode, StringComparison.Ordinal) && m_script._extra.Equals(ocode, StringComparison.Ordinal))
            {
                return; // no changes 
            }
            
            // set new code
            m_script._source = mcode;
            m_script._extra = ocode;
            m_assembly_expired = true;
            ExpireSolution(true);
        }

        #endregion

        #region Script Load/Save methods
        /// <summary>
        /// Script data is written before the base component data; Read reads it back in the same
        /// order.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            m_script.Write(writer);

            return base.Write(writer);
        }
        /// <summary>
        /// Restores the script and treats empty saved code as the default, so such a component
        /// shows the "no code" warning.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            m_script.Read(reader);
            if (string.IsNullOrEmpty(m_script._source))
                m_script._source = DefaultCode;

            // A file with an InputCache chunk rebuilds the parameters from the stored nicknames.
            // Output 0 is kept, all other outputs and every input are removed, and each saved name
            // is recreated in its saved order.
            if (reader.ChunkExists("InputCache"))
            {
                List<IGH_Param> outputs = new List<IGH_Param>();
                outputs.Add(Params.Output[0]);
                Params.Output.Clear();
                Params.Output.AddRange(outputs);
                Params.Input.Clear();

                GH_IReader inputCache = reader.FindChunk("InputCache");
                if (inputCache != null)
                {
                    int count = inputCache.GetInt32("Count");
                    for (int i = 0; i <= count - 1; i++)
                    {
                        string nickname = inputCache.GetString("Param", i);
                        IGH_Param param = ConstructVariable(GH_VarParamSide.Input, nickname);
                        Params.RegisterInputParam(param);
                    }
                }

                GH_IReader outputCache = reader.FindChunk("OutputCache");
                if (outputCache != null)
                {
                    int count = outputCache.GetInt32("Count");
                    for (int i = 0; i <= count - 1; i++)
                    {
                        string nickname = outputCache.GetString("Param", i);
                        IGH_Param param = ConstructVariable(GH_VarParamSide.Output, nickname);
                        Params.RegisterOutputParam(param);
                    }
                }

                // Notifies listeners of the new layout and marks the assembly expired so the next
                // solve compiles against the restored parameters.
                Params.OnParametersChanged();
                m_assembly_expired = true;
            }
            return base.Read(reader);
        }
        #endregion

    }
}
