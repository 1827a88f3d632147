/*
 * Runs user-written script code inside a Grasshopper component. A subclass turns the text held in
 * ScriptSource into full source, Roslyn compiles it into a temporary DLL, and an instance of its
 * Script_Instance type runs once per solve iteration with the component's cast inputs. Compiled
 * types and failure messages are kept in static dictionaries keyed by a hash of the script and its
 * parameters, so components with identical code and parameters share one compile. Parameter,
 * reference and code changes set ScriptAssembly to null and expire the solution, which makes the
 * next GetScriptInstance call consult the caches or recompile. The editor round trip splits the
 * generated edit source into fixed and editable blocks at tag markers, and SourceCodeChanged
 * stores the edited blocks back into ScriptSource.
 */
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Script;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.VisualBasic;
using Rhino;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.Runtime;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace ScriptComponents {
    /// <summary>
    /// Abstract base for Roslyn-backed script components. Subclasses supply the language, the
    /// source templates and the Compilation. This class handles parameters, caching, execution, the
    /// editor, the optional leading "out" text output and persistence.
    /// </summary>
    public abstract class Component_AbstractScript_Roslyn : GH_Component, IGH_VariableParameterComponent {
        /// <summary>
        /// Optional trace sink. Every use goes through ?.Invoke, so leaving it null turns the trace
        /// messages off. It is also handed to the editor implementation in ShowScriptEditor.
        /// </summary>
        protected Action<string> logger = null;
        protected Component_AbstractScript_Roslyn(string name, string nickname, string description)
            : base(name, nickname, description, "Maths", "Script") {
            logger = null;

            // The three code fields start as empty strings rather than null because
            // SourceCodeChanged calls Equals on UsingCode, ScriptCode and AdditionalCode, which
            // would throw on a null receiver.
            ScriptSource = new ScriptSource();
            ScriptSource.CustomUsing = true;
            ScriptSource.UsingCode = string.Empty;
            ScriptSource.ScriptCode = string.Empty;
            ScriptSource.AdditionalCode = string.Empty;
            logger?.Invoke("Component_AbstractScript_Roslyn ctor end");
        }
        /// <summary>
        /// Process-wide map from script hash to the compiled Script_Instance type. It is static and
        /// the class is not generic, so it is shared by every instance of every subclass. Two
        /// components with the same hash therefore compile only once.
        /// </summary>
        static SortedDictionary<Guid, Type> cachedAssemblies = new SortedDictionary<Guid, Type>();
        /// <summary>
        /// Process-wide map from hash to the formatted messages of a failed compile, so a broken
        /// script is not recompiled on every solve. Only Menu_DestroyAssemblyCaches empties this
        /// map or cachedAssemblies.
        /// </summary>
        static SortedDictionary<Guid, List<string>> cachedFailures = new SortedDictionary<Guid, List<string>>();
        /// <summary>
        /// Messages from the most recent CreateScriptType call, each formatted as "Error (id): ..."
        /// or "Warning (id): ...". SolveInstance turns them into runtime messages by that prefix.
        /// </summary>
        readonly List<string> CompilerErrors = new List<string>();
        private static string[] DefaultMonoAssemblies = new string[] {
            "system.dll",
            "system.core.dll",
            "system.xml.dll"
        };

        /// <summary>
        /// (-1,-1) means no stored position. Only a position with both X and Y positive is restored
        /// to the editor or written to file.
        /// </summary>
        System.Drawing.Point m_editorPosition = new System.Drawing.Point(-1, -1);
        string m_tooltipText = string.Empty;
        string m_tooltipDesc = string.Empty;

        #region Override methods and properties

        /// <summary>
        /// Replaces the default attributes with the script-specific canvas attributes.
        /// </summary>
        public override void CreateAttributes() {
            m_attributes = new GenericScriptAttributes(this);
        }
        /// <summary>
        /// Calls the script's BeforeRunScript hook once before the iterations of a solution.
        /// Because GetScriptInstance runs here, this is often where the script is fetched from the
        /// cache or compiled.
        /// </summary>
        protected override void BeforeSolveInstance() {
            base.BeforeSolveInstance();
            IGH_ScriptInstance instance = GetScriptInstance();
            if (instance != null)
                instance.BeforeRunScript();
        }

        /// <summary>
        /// Mirrors BeforeSolveInstance: after all iterations, the script's AfterRunScript hook runs
        /// if an instance exists.
        /// </summary>
        protected override void AfterSolveInstance() {
            base.AfterSolveInstance();
            IGH_ScriptInstance instance = GetScriptInstance();
            if (instance != null)
                instance.AfterRunScript();
        }
        protected override void SolveInstance(IGH_DataAccess DA) {
            // Turns off Grasshopper's gap logic for output 0, the out stream, whenever that output
            // exists.
            if (HasOutParameter)
                DA.DisableGapLogic(0);

            IGH_ScriptInstance instance = GetScriptInstance();

            // Compiler messages are reported only on the first iteration so they are not repeated
            // for each data item. The block runs before the null-instance check, so a failed
            // compile still shows its messages and writes them to out.
            if (DA.Iteration == 0 && CompilerErrors.Count > 0) {
                foreach (string msg in CompilerErrors) {
                    if (msg.StartsWith("Error", StringComparison.OrdinalIgnoreCase))
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, msg);
                    if (msg.StartsWith("Warning", StringComparison.OrdinalIgnoreCase))
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, msg);
                }
                if (HasOutParameter)
                    DA.SetDataList(0, CompilerErrors);
            }

            if (instance == null)
                return;

            // Builds one value per input in parameter order. The capacity of Count-1 is only a
            // hint; the list still grows to Count entries.
            List<object> variables = new List<object>(Math.Max(0, Params.Input.Count - 1));
            for (int i = 0; i <= Params.Input.Count - 1; i++) {
                switch (Params.Input[i].Access) {
                    case GH_ParamAccess.item:
                        variables.Add(GetItemFromParameter(DA, i));
                        break;
                    case GH_ParamAccess.list:
                        variables.Add(GetListFromParameter(DA, i));
                        break;
                    case GH_ParamAccess.tree:
                        variables.Add(GetTreeFromParameter(DA, i));
                        break;
                }
            }

            // Run the script
            try {
                // The instance receives the component, the active Rhino document, the iteration
                // index, the cast input values in input order, and DA.
                instance.InvokeRunScript(this, Instances.ActiveRhinoDoc, DA.Iteration, variables, DA);
            } catch (Exception ex) {
                // Runtime exceptions from the script are written to the out parameter when it
                // exists; without it only a runtime message is added.
                if (HasOutParameter) {
                    // Retrieve line number of current error
                    StackTrace trace = new StackTrace(ex, true);

                    // A stack trace with no frames gives no line, so the message says so
                    // explicitly.
                    if (trace.FrameCount == 0) {
                        DA.SetData(0, $"error: {ex.Message} (no line number available, sorry)");
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
                    } else {
                        // Frame 0 is where the exception was thrown. GetFileLineNumber returns 0
                        // when no line information is available.
                        StackFrame tmp = trace.GetFrame(0);
                        DA.SetData(0, $"error: {ex.Message} (line: {tmp.GetFileLineNumber()})");
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"{ex.Message} (line: {tmp.GetFileLineNumber()})");
                    }
                } else {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
                }
            }
        }

        /// <summary>
        /// Item access reads one goo and casts it with this input's type hint. If GetData yields
        /// nothing, data stays null and TypeCast returns null.
        /// </summary>
        private object GetItemFromParameter(IGH_DataAccess DA, int index) {
            IGH_Goo data = null;
            DA.GetData(index, ref data);
            return TypeCast(data, index);
        }

        /// <summary>
        /// List access casts every item with the same hint. The result is a List&lt;object&gt; even
        /// when the input is empty.
        /// </summary>
        private object GetListFromParameter(IGH_DataAccess DA, int index) {
            List<IGH_Goo> data = new List<IGH_Goo>();
            DA.GetDataList(index, data);
            // Assumes each input is a Param_ScriptVariable, which CreateParameter produces. An
            // input of another type would throw InvalidCastException on this cast.
            var hint = ((Param_ScriptVariable)Params.Input[index]).TypeHint;
            List<object> castedData = new List<object>();
            for (int i = 0; i <= data.Count - 1; i++)
                castedData.Add(TypeCast(data[i], hint));
            return castedData;
        }

        /// <summary>
        /// Tree access rebuilds the structure path by path, keeping each GH_Path. For example,
        /// paths {0;0} with 3 items and {0;1} with 2 items become a DataTree&lt;object&gt; with the
        /// same two paths and 5 cast values.
        /// </summary>
        private object GetTreeFromParameter(IGH_DataAccess DA, int index) {
            GH_Structure<IGH_Goo> tree = new GH_Structure<IGH_Goo>();
            DA.GetDataTree(index, out tree);
            IGH_TypeHint hint = ((Param_ScriptVariable)Params.Input[index]).TypeHint;
            DataTree<object> castedTree = new DataTree<object>();
            for (int i = 0; i <= tree.PathCount - 1; i++) {
                GH_Path path = tree.get_Path(i);
                List<IGH_Goo> branch = tree.Branches[i];
                List<object> castedBranch = new List<object>();
                for (int j = 0; j <= branch.Count - 1; j++)
                    castedBranch.Add(TypeCast(branch[j], hint));
                castedTree.AddRange(castedBranch, path);
            }
            return castedTree;
        }

        private object TypeCast(IGH_Goo data, int index) {
            var param = (Param_ScriptVariable)Params.Input[index];
            return TypeCast(data, param.TypeHint);
        }

        /// <summary>
        /// A null goo yields null. Without a hint, the goo's ScriptVariable() value is passed as
        /// is. With a hint, that value goes through hint.Cast, and whatever Cast outputs is
        /// returned.
        /// </summary>
        private object TypeCast(IGH_Goo data, IGH_TypeHint hint) {
            if (data is null)
                return null;
            if (hint is null)
                return data.ScriptVariable();
            object target = data.ScriptVariable();
            object result = null;
            hint.Cast(target, out result);
            return result;
        }

        /// <summary>
        /// Unsubscribing before subscribing keeps exactly one handler attached if the component is
        /// added to a document more than once.
        /// </summary>
        public override void AddedToDocument(GH_Document document) {
            Params.ParameterChanged -= ParameterChanged;
            Params.ParameterChanged += ParameterChanged;
        }
        public override void RemovedFromDocument(GH_Document document) {
            Params.ParameterChanged -= ParameterChanged;
        }

        /// <summary>
        /// Any parameter event not listed as cosmetic drops the compiled script and re-solves.
        /// Inputs and outputs feed the hash in ComputeScriptHash, so the next lookup uses a new
        /// key.
        /// </summary>
        private void ParameterChanged(object sender, GH_ParamServerEventArgs e) {
            switch (e.OriginalArguments.Type) {
                // A committed nickname change invalidates the script, while the in-progress
                // NickName event below is ignored.
                case GH_ObjectEventType.NickNameAccepted:
                    ScriptAssembly = null;
                    ExpireSolution(true);
                    break;
                case GH_ObjectEventType.NickName:
                case GH_ObjectEventType.Icon:
                case GH_ObjectEventType.IconDisplayMode:
                case GH_ObjectEventType.Preview:
                case GH_ObjectEventType.Enabled:
                // Raw event values 8, 9, 10 and 12 are grouped with the cosmetic events above and
                // leave the compiled script in place.
                case (GH_ObjectEventType)8:
                case (GH_ObjectEventType)9:
                case (GH_ObjectEventType)10:
                case (GH_ObjectEventType)12:
                    break;
                default:
                    ScriptAssembly = null;
                    ExpireSolution(true);
                    break;
            }
        }

        /// <summary>
        /// Errors are never ignored. Any other severity is decided by the diagnostic id; with the
        /// default settings, for example, a CS1702 warning is skipped.
        /// </summary>
        public static bool IgnoreWarning(Microsoft.CodeAnalysis.Diagnostic warning) {
            if (warning.Severity == Microsoft.CodeAnalysis.DiagnosticSeverity.Error)
                return false;
            return IgnoreWarning(warning.Id);
        }

        /// <summary>
        /// Builds the ignore set lazily, once per process, from the "grasshopper_ignorewarnings"
        /// settings. An empty store is seeded with CS1702 and saved first. Because the dictionary
        /// is built only while null, later edits to the stored settings are not picked up by this
        /// process.
        /// </summary>
        public static bool IgnoreWarning(string warning) {
            if (ignoreWarnings == null) {
                ignoreWarnings = new SortedDictionary<string, bool>();
                GH_SettingsServer server = new GH_SettingsServer("grasshopper_ignorewarnings");
                if (server.Count == 0) {
                    server.SetValue("CS1702");
                    server.WritePersistentSettings();
                }
                var array = server.EntryNames();
                foreach (string item in array)
                    ignoreWarnings.Add(item, true);
            }
            return ignoreWarnings.ContainsKey(warning);
        }

        /// <summary>
        /// Process-wide flag, so the language cursor is attached at most once across all
        /// components.
        /// </summary>
        static bool static_SetCursor_FirstTime = true;
        static SortedDictionary<string, bool> ignoreWarnings;
        /// <summary>
        /// Subclasses override this. The base returns the enum's default value, which SetCursor and
        /// the editor receive.
        /// </summary>
        protected virtual GH_ScriptLanguage Language => default(GH_ScriptLanguage);

        public ScriptSource ScriptSource { get; set; }

        /// <summary>
        /// This component's compiled type and live instance. Setting it to null is the invalidation
        /// signal that makes the next GetScriptInstance consult the caches or recompile.
        /// </summary>
        CompiledScript ScriptAssembly { get; set; }

        #endregion

        /// <summary>
        /// Method will compute a unique hash for the script source
        /// by combining Params and ScriptCode
        /// </summary>
        Guid ComputeScriptHash(ScriptSource source) {
            // The key covers the script source, every input's hashed fields and every output's,
            // including out. Renaming, retyping, adding or removing a parameter therefore gives a
            // new key instead of reusing a stale type.
            if (source is null)
                throw new ArgumentNullException(nameof(source));
            if (Params is null)
                throw new ArgumentNullException("params");

            // All data is written into one in-memory stream and hashed together, so the order of
            // these writes defines the key. Reordering them would change every key for the same
            // script.
            using (MemoryStream stream = new MemoryStream()) {
                using (BinaryWriter writer = new BinaryWriter(stream)) {
                    // Write Script source hash data
                    source.WriteHashData(writer);

                    // Write input hash data
                    foreach (IGH_Param param in Params.Input)
                        GH_ComponentParamServer.WriteParamHashData(writer, param, (GH_ParamHashFields)504);
                    // Every output is hashed, the out parameter included, so removing or
                    // reinstating it also changes the hash.
                    for (int i = 0; i <= Params.Output.Count - 1; i++)
                        GH_ComponentParamServer.WriteParamHashData(writer, Params.Output[i], (GH_ParamHashFields)8);

                    // Compute Unique ID
                    var result = GH_Convert.ToSHA_Hash(stream);

                    // Clean resources
                    writer.Close();
                    stream.Dispose();

                    return result;
                }
            }
        }

        /// <summary>
        /// Works in three tiers: reuse this component's live instance, build a new instance from
        /// its stored Type, or get a Type from CreateScriptType (cache or fresh compile) and
        /// construct it. It returns null when the source is missing or empty, when compilation
        /// fails or when construction yields no instance, adding a runtime message where the code
        /// provides one.
        /// </summary>
        IGH_ScriptInstance GetScriptInstance() {
            if (ScriptAssembly != null) {
                // Get cached Script instance
                if (ScriptAssembly.Instance != null) {
                    return ScriptAssembly.Instance;
                } else if (ScriptAssembly.Type != null) {
                    // Create new Instance
                    var instance = Activator.CreateInstance(ScriptAssembly.Type);
                    if (instance is null) {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Script instance cannot be constructed.");
                        ScriptAssembly = null;
                        return null;
                    }
                    // This direct cast throws if the type does not implement IGH_ScriptInstance,
                    // whereas CompiledScript uses 'as' and leaves Instance null.
                    ScriptAssembly.Instance = (IGH_ScriptInstance)instance;
                    return ScriptAssembly.Instance;
                } else {
                    // Null assembly or instance
                    ScriptAssembly = null;
                }
            }

            // Make sure we have a valid script source
            if (ScriptSource == null) {
                ScriptAssembly = null;
                return null;
            }

            // An empty source is only a warning and leaves no compiled script behind.
            if (ScriptSource.IsEmpty) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No code supplied");
                ScriptAssembly = null;
                return null;
            }

            // Create new script instance
            var instanceType = CreateScriptType(ScriptSource);
            // CreateScriptType has already filled CompilerErrors, and SolveInstance reports them
            // on iteration 0.
            if (instanceType is null) {
                return null;
            }

            ScriptAssembly = new CompiledScript(instanceType);
            // CompiledScript uses 'as', so a type that does not implement IGH_ScriptInstance
            // arrives here as a null Instance.
            if (ScriptAssembly.Instance == null) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Script instance is a null reference");
                ScriptAssembly = null;
                return null;
            }
            return ScriptAssembly.Instance;
        }

        /// <summary>
        /// Clears CompilerErrors first so the messages describe only this attempt. A cache hit
        /// returns before references are registered or source is generated, and it leaves
        /// CompilerErrors empty, so warnings from the original compile are not shown again.
        /// </summary>
        Type CreateScriptType(ScriptSource source) {
            CompilerErrors.Clear();
            if (source is null)
                return null;
            // Both ScriptCode and AdditionalCode must be blank to skip compiling; UsingCode alone
            // never triggers a compile.
            if (string.IsNullOrWhiteSpace(source.ScriptCode) && string.IsNullOrWhiteSpace(source.AdditionalCode))
                return null;

            Guid key = ComputeScriptHash(source);

            if (cachedAssemblies.ContainsKey(key))
                return cachedAssemblies[key];

            if (cachedFailures.ContainsKey(key)) {
                var lines = cachedFailures[key];
                if (lines != null)
                    CompilerErrors.AddRange(lines);
                return null;
            }

            // Each referenced path is registered with AssemblyResolver before compiling.
            if (source.References != null) {
                foreach (var reference in source.References)
                    AssemblyResolver.AddSearchFile(reference);
            }

            // Only the fourth tuple item, the full source, is used here; the three integers are
            // discarded.
            var (_, _, _, code) = CreateSourceForCompile(source);

            // A new GUID per compile names both the assembly and the DLL in the temp folder, so
            // file names never collide.
            var name = Guid.NewGuid().ToString();
            var tempPath = Path.GetTempPath() + name + ".dll";
            var result = CompileSource(name, code).Emit(tempPath);
            foreach (Microsoft.CodeAnalysis.Diagnostic warning in result.Diagnostics) {
                if (IgnoreWarning(warning) || warning.Severity == DiagnosticSeverity.Hidden)
                    continue;
                var lines = GH_CodeBlocks.StringSplit(Environment.NewLine, warning.GetMessage());
                var format = "Error ({0}): {1}";
                if (warning.Severity != DiagnosticSeverity.Error)
                    format = "Warning ({0}): {1}";

                int line = warning.Location.GetLineSpan().StartLinePosition.Line;
                // The line suffix is added only for a non-negative line value.
                if (line >= 0)
                    format = format + " (line " + line.ToString() + ")";

                foreach (var t in lines)
                    CompilerErrors.Add(string.Format(format, warning.Id, t));
            }

            // A failed compile stores a copy of the messages, because CompilerErrors itself is
            // cleared on the next call.
            if (!result.Success) {
                if (!cachedFailures.ContainsKey(key))
                    cachedFailures.Add(key, new List<string>(CompilerErrors));
                return null;
            }

            // The emitted file is loaded from disk. The type is looked up by the bare name
            // Script_Instance, so the generated source has to declare it outside any namespace.
            Assembly asm = Assembly.LoadFrom(tempPath);
            if (asm is null) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Assembly was not properly compiled");
                return null;
            }

            Type res = asm.GetType("Script_Instance");

            if (res is null) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Custom type could not be found in assembly");
                return null;
            }

            // Load failures and a missing type are not written to cachedFailures, so those cases
            // are retried on the next call.
            if (!cachedAssemblies.ContainsKey(key))
                cachedAssemblies.Add(key, res);

            return res;
        }

        /// <summary>
        /// Pairs a compiled Type with one instance. The constructor creates the instance
        /// immediately; if the object does not implement IGH_ScriptInstance, Instance stays null.
        /// </summary>
        private class CompiledScript {
            public Type Type { get; set; }
            public IGH_ScriptInstance Instance { get; set; }

            public CompiledScript(Type type) {
                if (type is null)
                    throw new ArgumentNullException(nameof(type));

                Type = type;
                var instance = Activator.CreateInstance(type);
                if (instance is null)
                    return;
                Instance = instance as IGH_ScriptInstance;
            }
        }

        /// <summary>
        /// A lazy iterator that yields nothing until enumerated. It first yields the default editor
        /// assemblies, deduplicated by path, then each user reference that exists on disk and loads
        /// with Assembly.LoadFile. A reference that fails to load is reported through
        /// Tracing.Assert and skipped.
        /// </summary>
        protected IEnumerable<MetadataReference> GetReferences() {
            var assemblies = GH_ScriptEditor.DefaultAssemblyLocations().Distinct().ToList();
            foreach (var assemblyPath in assemblies) {
                yield return MetadataReference.CreateFromFile(assemblyPath);
            }

            if (ScriptSource != null && ScriptSource.References != null) {
                foreach (var path in ScriptSource.References) {
                    if (File.Exists(path)) {
                        try {
                            Assembly.LoadFile(path);
                        } catch (Exception excep) {
                            Tracing.Assert(new Guid("{800AF1E3-DFA1-420a-BA06-A7E1A5CEF8F4}"), "Referenced Assembly failed to load: " + path, excep);
                            continue;
                        }
                        yield return MetadataReference.CreateFromFile(path);
                    }
                }
            }
        }


        /// <summary>
        /// Returns source text for the editor. Start and End tag markers at line ends delimit the
        /// regions that ShowScriptEditor makes editable.
        /// </summary>
        protected abstract string CreateSourceForEdit(ScriptSource code);

        /// <summary>
        /// Returns the compilable source as the tuple's fourth item. Both CreateScriptType and the
        /// export menu ignore the three integers.
        /// </summary>
        protected abstract Tuple<int, int, int, string> CreateSourceForCompile(ScriptSource code);

        /// <summary>
        /// Builds the Roslyn Compilation whose Emit writes the temp DLL. The assembly name passed
        /// in is the GUID string from CreateScriptType.
        /// </summary>
        protected abstract Compilation CompileSource(string assemblyName, string source);

        /// <summary>
        /// Removes every marker constant from the text with independent Replace calls, so the
        /// result carries none of the tags.
        /// </summary>
        protected virtual string ClearTemplateTags(string source) {
            source = source.Replace(TagCustomUsingStart, string.Empty);
            source = source.Replace(TagCustomUsingContent, string.Empty);
            source = source.Replace(TagCustomUsingEnd, string.Empty);
            source = source.Replace(TagRunScriptStart, string.Empty);
            source = source.Replace(TagRunScriptEnd, string.Empty);
            source = source.Replace(TagRunScriptContent, string.Empty);
            source = source.Replace(TagRunScriptArguments, string.Empty);
            source = source.Replace(TagAdditionalStart, string.Empty);
            source = source.Replace(TagAdditionalEnd, string.Empty);
            source = source.Replace(TagAdditionalContent, string.Empty);
            source = source.Replace(TagInvokeScriptStart, string.Empty);
            source = source.Replace(TagInvokeScriptEnd, string.Empty);
            source = source.Replace(TagAssignInputs, string.Empty);
            source = source.Replace(TagAssignOutputs, string.Empty);
            source = source.Replace(TagDeclareOutputs, string.Empty);
            source = source.Replace(TagInvokeArguments, string.Empty);
            return source;
        }

        #region Tags

        /// <summary>
        /// Marker strings placed in generated source. The editor parser only checks whether a
        /// trimmed line ends with a Start or End marker, so such a marker has to sit at the very
        /// end of its line.
        /// </summary>
        protected const string TagCustomUsingStart = @"{F1E9C364-7C5C}";
        protected const string TagCustomUsingContent = @"{D3221BB2-BFB4}";
        protected const string TagCustomUsingEnd = @"{290F0A8E-C2E7}";

        protected const string TagRunScriptStart = @"{5A4F9E75-052F}";
        protected const string TagRunScriptArguments = @"{C5D44693-359B}";
        protected const string TagRunScriptContent = @"{661C96CD-DE31}";
        protected const string TagRunScriptEnd = @"{A212044D-CBBF}";

        protected const string TagAdditionalStart = @"{9B9317FF-34AE}";
        protected const string TagAdditionalContent = @"{5EFBB44A-673A}";
        protected const string TagAdditionalEnd = @"{D62AA8D4-DA59}";

        /// <summary>
        /// ShowScriptEditor does not parse the invoke, assign, declare and argument markers;
        /// ClearTemplateTags is the only code here that removes them.
        /// </summary>
        protected const string TagInvokeScriptStart = @"{AC616A7F-4164}";
        protected const string TagInvokeScriptEnd = @"{5A6A1B50-F4A1}";

        protected const string TagAssignInputs = @"{9DA6A9FD-EDED}";
        protected const string TagAssignOutputs = @"{04BE4B3A-3ED4}";
        protected const string TagDeclareOutputs = @"{64702E61-FE2B}";
        protected const string TagInvokeArguments = @"{1A0040B5-9A3F}";
        #endregion

        protected override Bitmap Icon => null;

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Shows a prompt to add code while the source is missing or empty; otherwise it uses the
        /// base description.
        /// </summary>
        public override string InstanceDescription {
            get {
                if (ScriptSource == null || ScriptSource.IsEmpty)
                    return "No script code. Double click the component to add script source.";
                return base.InstanceDescription;
            }
        }

        protected abstract string SourceCodeFileFilter { get; }
        protected abstract string SourceCodeDialogTitle { get; }
        protected abstract string SourceCodeProductName { get; }

        /// <summary>
        /// Returns a fresh empty list by default. VariableParameterMaintenance assigns the result
        /// to every script input, so a subclass overriding this decides which type hints the inputs
        /// offer.
        /// </summary>
        protected virtual List<IGH_TypeHint> AvailableTypeHints {
            get {
                return new List<IGH_TypeHint>();
            }
        }

        /// <summary>
        /// Export Source is enabled only when ScriptCode is non-empty. The cache count sums both
        /// static caches; for example, 3 compiled types and 1 failure show "Destroy Caches (4)".
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu) {
            ToolStripMenuItem menuItem = GH_DocumentObject.Menu_AppendItem(menu, "Edit Source…", Menu_EditClicked);
            menuItem.Font = GH_FontServer.NewFont(menuItem.Font, FontStyle.Bold);
            bool hasSourceCode = false;
            if (ScriptSource != null && !string.IsNullOrEmpty(ScriptSource.ScriptCode))
                hasSourceCode = true;

            if (HasOutParameter) {
                // Both labels use the same handler, which toggles the out parameter based on its
                // current presence.
                GH_DocumentObject.Menu_AppendItem(menu, "Remove out", new EventHandler(Menu_ReinstateOutClicked)).ToolTipText = "Hide the [out] parameter";
            } else {
                GH_DocumentObject.Menu_AppendItem(menu, "Reinstate out", Menu_ReinstateOutClicked).ToolTipText = "Display the [out] parameter again";
            }

            GH_DocumentObject.Menu_AppendItem(menu, "Export Source…", Menu_SourceCodeClicked, hasSourceCode);
            GH_DocumentObject.Menu_AppendItem(menu, "Manage Assemblies…", Menu_RefAssembliesClicked);

            GH_DocumentObject.Menu_AppendSeparator(menu);
            var tooltipTextMenuItem = GH_DocumentObject.Menu_AppendItem(menu, "Tooltip Text");
            var tooltipDescMenuItem = GH_DocumentObject.Menu_AppendItem(menu, "Tooltip Description");
            GH_DocumentObject.Menu_AppendTextItem(tooltipTextMenuItem.DropDown, TooltipText, Menu_TooltipTextKeyDown, null, true, 200);
            GH_DocumentObject.Menu_AppendTextItem(tooltipDescMenuItem.DropDown, TooltipDesc, Menu_TooltipDescKeyDown, null, true, 300);

            GH_DocumentObject.Menu_AppendSeparator(menu);
            int cacheCount = cachedAssemblies.Count + cachedFailures.Count;
            var destroyMenuItem = GH_DocumentObject.Menu_AppendItem(menu, string.Format("Destroy Caches ({0})", cacheCount), Menu_DestroyAssemblyCaches, cacheCount > 0);
            destroyMenuItem.ToolTipText = "Erase all cached compiler results. Ideally you should never have to do this.";
            GH_DocumentObject.Menu_AppendSeparator(menu);
        }

        /// <summary>
        /// Commits only on Enter and only when the text differs, so unchanged edits record no undo
        /// step.
        /// </summary>
        private void Menu_TooltipTextKeyDown(GH_MenuTextBox sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Enter) {
                if (TooltipText == sender.Text)
                    return;
                RecordUndoEvent("Tooltip Text");
                TooltipText = sender.Text;
            }
        }

        private void Menu_TooltipDescKeyDown(GH_MenuTextBox sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Enter) {
                if (TooltipDesc == sender.Text)
                    return;
                RecordUndoEvent("Tooltip Description");
                TooltipDesc = sender.Text;
            }
        }

        /// <summary>
        /// The out parameter always lives at index 0, where HasOutParameter looks. Registering it
        /// at 0 shifts every other output up by one, and since outputs are hashed, the next solve
        /// uses a new cache key.
        /// </summary>
        private void Menu_ReinstateOutClicked(object sender, EventArgs e) {
            if (HasOutParameter) {
                RecordUndoEvent("Remove out");
                Params.UnregisterOutputParameter(Params.Output[0], true);
                ExpireSolution(true);
            } else {
                RecordUndoEvent("Reinstate out");
                Param_String param = new Param_String();
                param.Access = GH_ParamAccess.list;
                param.Name = "out";
                param.NickName = "out";
                param.Description = "Print, Reflect and Error streams";
                Params.RegisterOutputParam(param, 0);
                ExpireSolution(true);
            }
        }

        /// <summary>
        /// Empties both shared caches for all components. Existing components keep the type held in
        /// their own ScriptAssembly until it is next invalidated.
        /// </summary>
        private void Menu_DestroyAssemblyCaches(object sender, EventArgs e) {
            cachedAssemblies.Clear();
            cachedFailures.Clear();
        }

        /// <summary>
        /// Offers references already used by other Component_AbstractScript objects in the same
        /// document as extra choices. Keys are upper-cased, so paths that differ only in case count
        /// once and are not offered twice.
        /// </summary>
        private void Menu_RefAssembliesClicked(object sender, EventArgs e) {
            if (ScriptSource == null)
                ScriptSource = new ScriptSource();
            GH_AssemblyBrowser dialog = new GH_AssemblyBrowser();
            dialog.CenterFormOnCursor(true);

            var doc = OnPingDocument();
            if (doc != null) {
                SortedDictionary<string, bool> existing = new SortedDictionary<string, bool>();
                foreach (var reference in ScriptSource.References)
                    existing.Add(reference.ToUpperInvariant(), true);
                List<string> additional = new List<string>();
                foreach (var comp in doc.Objects) {
                    if (comp == this)
                        continue;
                    if (comp is Component_AbstractScript) {
                        var script = comp as Component_AbstractScript;
                        foreach (var reference in script.ScriptSource.References) {
                            if (!existing.ContainsKey(reference.ToUpperInvariant())) {
                                existing.Add(reference.ToUpperInvariant(), false);
                                additional.Add(reference);
                            }
                        }
                    }
                }
                dialog.AssignExtraAssemblies("Document", additional);
            }

            dialog.AddAssemblies(ScriptSource.References);
            // References are replaced only on OK with actual changes; then the compiled script is
            // dropped and the solution re-runs.
            if (dialog.ShowDialog(Instances.DocumentEditor) == DialogResult.OK && dialog.AssembliesChanged) {
                ScriptSource.References.Clear();
                ScriptSource.References.AddRange(dialog.Assemblies);
                ScriptAssembly = null;
                ExpireSolution(true);
            }
        }

        /// <summary>
        /// Writes the full compile source to the chosen file. Any exception, including one from
        /// CreateSourceForCompile, is reduced to a one-line note on the Rhino command line.
        /// </summary>
        private void Menu_SourceCodeClicked(object sender, EventArgs e) {
            if (ScriptSource is null)
                return;

            if (string.IsNullOrEmpty(ScriptSource.ScriptCode)) {
                MessageBox.Show("no code available", "Source code error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Title = SourceCodeDialogTitle;
            dialog.Filter = SourceCodeFileFilter;
            if (dialog.ShowDialog(Instances.DocumentEditor) == DialogResult.OK) {
                try {
                    var (_, _, _, source) = CreateSourceForCompile(ScriptSource);
                    StreamWriter writer = new StreamWriter(dialog.FileName);
                    writer.Write(source);
                    writer.Close();
                    RhinoApp.WriteLine(SourceCodeProductName + " code written to: " + dialog.FileName);
                } catch {
                    RhinoApp.WriteLine(SourceCodeProductName + " code could not be written...");
                }
            }
        }

        private void Menu_EditClicked(object sender, EventArgs e) {
            ShowScriptEditor();
        }

        /// <summary>
        /// Deactivation always resets the canvas cursor. Activation attaches the language cursor
        /// only on the first call per process, and RhinoApp.Wait then lets Rhino process pending
        /// events before the editor is built.
        /// </summary>
        private void SetCursor(bool activate) {
            if (Instances.ActiveCanvas is null)
                return;

            if (!activate) {
                Instances.CursorServer.ResetCursor(Instances.ActiveCanvas);
                return;
            }

            if (!static_SetCursor_FirstTime)
                return;


            if (Language == GH_ScriptLanguage.VisualBasic) // VB.NET
                Instances.CursorServer.AttachCursor(Instances.ActiveCanvas, "GH_VB");
            else if (Language == GH_ScriptLanguage.CSharp) // C#
                Instances.CursorServer.AttachCursor(Instances.ActiveCanvas, "GH_CS");

            static_SetCursor_FirstTime = false;
            Rhino.RhinoApp.Wait();
        }

        /// <summary>
        /// Opens a non-modal editor. It loads the user references that exist on disk, adds four
        /// buttons, splits the edit source into fixed and editable blocks, restores the last
        /// position, and wires the change, compile and close events. Results come back later
        /// through SourceCodeChanged.
        /// </summary>
        public void ShowScriptEditor() {
            logger?.Invoke("ShowScriptEditor start");
            SetCursor(true);
            List<GH_CustomReference> assemblies = new List<GH_CustomReference>();

            if (ScriptSource != null) {
                foreach (string path in ScriptSource.References) {
                    // Failures are swallowed per path, so one bad reference does not stop the
                    // editor from opening.
                    try {
                        if (string.IsNullOrEmpty(path))
                            continue;
                        if (!File.Exists(path))
                            continue;
                        GH_CustomReference reference = new GH_CustomReference();
                        reference.Assembly = Assembly.LoadFrom(path);
                        if (reference.Assembly is null)
                            continue;
                        assemblies.Add(reference);
                    } catch { }
                }
            }

            GH_ScriptEditor editor = new GH_ScriptEditor(Language, this);
            var customImpl = editor.EditorImplementation as GH_EdScriptEditor;
            if (customImpl != null)
                customImpl.SetLogger(logger);
            editor.AddButton(new CopyScriptButton(this));
            editor.AddButton(new GH_PreviewSnippetButton());
            editor.AddButton(new GH_BeforeAfterSolveInstanceSnippetButton());
            editor.AddButton(new RunScriptButton(this));
            editor.RegisterAssemblies(assemblies);

            var code = CreateSourceForEdit(ScriptSource).Split('\n');
            GH_CodeBlocks blocks = new GH_CodeBlocks();
            bool fullCode = true;
            bool customUsings = false;
            // fullCode true puts a line in a fixed block; false makes it editable. For example,
            // "using X;", a line ending in the custom-using start marker, "using Y;", and a line
            // ending in the custom-using end marker give a fixed "using X;" and an editable "using
            // Y;". The custom-using marker lines are dropped, while RunScript and Additional
            // marker lines stay fixed with the marker removed.
            for (int i = 0; i <= code.Length - 1; i++) {
                // TrimEnd removes the '\r' left by splitting on '\n', plus any trailing spaces,
                // which would otherwise stop EndsWith from seeing a marker.
                string line = code[i].TrimEnd();
                if (line.EndsWith(TagCustomUsingStart, StringComparison.OrdinalIgnoreCase)) {
                    logger?.Invoke("Tag_CustomUsingStart");
                    customUsings = true;
                    fullCode = false;
                } else if (line.EndsWith(TagCustomUsingEnd, StringComparison.OrdinalIgnoreCase)) {
                    logger?.Invoke("Tag_CustomUsingEnd");
                    fullCode = true;
                    customUsings = false;
                } else if (line.EndsWith(TagRunScriptStart, StringComparison.OrdinalIgnoreCase)) {
                    line = line.Replace(TagRunScriptStart, string.Empty);
                    blocks.Add(line, fullCode);
                    fullCode = false;
                } else if (line.EndsWith(TagRunScriptEnd, StringComparison.OrdinalIgnoreCase)) {
                    line = line.Replace(TagRunScriptEnd, string.Empty);
                    fullCode = true;
                    blocks.Add(line, fullCode);
                } else if (line.EndsWith(TagAdditionalStart, StringComparison.OrdinalIgnoreCase)) {
                    line = line.Replace(TagAdditionalStart, string.Empty);
                    blocks.Add(line, fullCode);
                    fullCode = false;
                } else if (line.EndsWith(TagAdditionalEnd, StringComparison.OrdinalIgnoreCase)) {
                    line = line.Replace(TagAdditionalEnd, string.Empty);
                    fullCode = true;
                    blocks.Add(line, fullCode);
                } else {
                    if (customUsings)
                        logger?.Invoke("using line: " + line);
                    blocks.Add(line, fullCode);
                }
            }
            // SourceCodeChanged reads mutable blocks 0, 1 and 2 as usings, script and additional
            // code, so the edit template's editable regions must come in that order.
            blocks.MergeConsecutiveBlocks();
            editor.SetSourceCode(blocks);
            if (m_editorPosition.X > 0 && m_editorPosition.Y > 0)
                editor.SetCurrentPosition(m_editorPosition);
            editor.CenterFormOnCursor(true);
            // Both a source change and a compile request run SourceCodeChanged.
            // SourceCodeEditorClosed removes all three subscriptions so a closed editor stops
            // calling back.
            editor.SourceCodeChanged += SourceCodeChanged;
            editor.CompileCodeRequest += SourceCodeChanged;
            editor.Closed += SourceCodeEditorClosed;
            SetCursor(false);
            editor.Owner = Instances.EtoDocumentEditor;
            editor.Show();
        }

        private void SourceCodeEditorClosed(object sender, EventArgs e) {
            var editor = sender as GH_ScriptEditor;
            if (editor is null)
                return;

            editor.SourceCodeChanged -= SourceCodeChanged;
            editor.CompileCodeRequest -= SourceCodeChanged;
            editor.Closed -= SourceCodeEditorClosed;
        }

        /// <summary>
        /// Saves the editor position, awaits the text, and stores the three editable blocks. It
        /// then autosaves, drops the compiled script and re-solves, even when the text is
        /// unchanged; in that case the static cache usually hands back the same type.
        /// </summary>
        public async void SourceCodeChanged(GH_ScriptEditor sender) {
            m_editorPosition = sender.CurrentPosition;
            GH_CodeBlocks source = await sender.GetSourceCodeAsync();

            var newUsing = source.GetMutableCodeBlock(0);
            var newSource = source.GetMutableCodeBlock(1);
            var newAdditional = source.GetMutableCodeBlock(2);

            string usings = string.Empty;
            if (newUsing != null) {
                // Lines are rejoined with Environment.NewLine, so the stored code uses the
                // platform line ending whatever the editor produced.
                usings = string.Join(Environment.NewLine, newUsing);
                logger?.Invoke("newUsing: " + usings);
            }

            string script = string.Empty;
            if (newSource != null) {
                script = string.Join(Environment.NewLine, newSource);
                logger?.Invoke("newSource: " + script);
            }

            string additional = string.Empty;
            if (newAdditional != null) {
                additional = string.Join(Environment.NewLine, newAdditional);
                logger?.Invoke("newAdditional: " + additional);
            }

            var errorCount = 0;

            if (ScriptSource == null)
                ScriptSource = new ScriptSource();
            // Comparison is ordinal. If any one of the three fields differs, all three are
            // replaced together and CustomUsing is set.
            if (!ScriptSource.UsingCode.Equals(usings, StringComparison.Ordinal)
                || !ScriptSource.ScriptCode.Equals(script, StringComparison.Ordinal)
                || !ScriptSource.AdditionalCode.Equals(additional, StringComparison.Ordinal)) {
                ScriptSource.CustomUsing = true;
                ScriptSource.UsingCode = usings;
                ScriptSource.ScriptCode = script;
                ScriptSource.AdditionalCode = additional;
            }

            logger?.Invoke("Almost done SourceCodeChanged");
            if (errorCount == 0) {
                TriggerAutoSave();
                ScriptAssembly = null;
                ExpireSolution(true);
            }
            logger?.Invoke("Done SourceCodeChanged");
        }

        /// <summary>
        /// The out stream is recognized only by output 0 being a Param_String.
        /// </summary>
        internal bool HasOutParameter {
            get {
                if (Params.Output.Count == 0)
                    return false;

                if (Params.Output[0] is Param_String)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Index of the first user output: 1 when out is present, otherwise 0.
        /// VariableParameterMaintenance starts its output loop here.
        /// </summary>
        internal int FirstOutputIndex {
            get {
                if (HasOutParameter)
                    return 1;
                return 0;
            }
        }

        public string TooltipText {
            get {
                return m_tooltipText;
            }
            set {
                m_tooltipText = value;
            }
        }

        public string TooltipDesc {
            get {
                return m_tooltipDesc;
            }
            set {
                m_tooltipDesc = value;
            }
        }

        /// <summary>
        /// Editor button that copies the whole script to the clipboard in a reduced form.
        /// </summary>
        private class CopyScriptButton : GH_ScriptEditorButton {
            private Component_AbstractScript_Roslyn m_owner;
            private Bitmap m_icon;

            public CopyScriptButton(Component_AbstractScript_Roslyn owner) {
                m_owner = owner;
            }

            public override void FormHandleDestroyed(GH_ScriptEditor window) {
                base.FormHandleDestroyed(window);
                // Releases the owner reference and the icon once the editor window is gone.
                m_owner = null;
                if (m_icon != null) {
                    m_icon.Dispose();
                    m_icon = null;
                }
            }

            public override Bitmap Icon {
                get {
                    if (m_icon == null)
                        m_icon = Resources.Copy_24x24;
                    return m_icon;
                }
            }
            public override bool HighlightOnHover => true;

            public override void PopulateTooltip(object sender, GH_TooltipDisplayEventArgs e) {
                e.Icon = Icon;
                e.Title = "Copy Script";
                e.Text = "Copy the entire script";
            }

            public override async void RespondToMouseDown(GH_ScriptEditor window, MouseEventArgs e) {
                var impl = window.EditorImplementation as GH_EdScriptEditor;
                if (impl != null) {
                    var text = await impl.GetSourceCodeAsTextAsync();
                    // Splits on "\r\n" and then '\n', drops lines starting with '#', turns ", ref
                    // object " into ", out object " on RunScript lines, and joins with '\n'. For
                    // example, "#region U\r\nprivate void RunScript(object x, ref object A)"
                    // becomes "private void RunScript(object x, out object A)".
                    text = (text ?? "")
                        .Split("\r\n")
                        .SelectMany(ln => ln.Split('\n'))
                        .Where(ln => !ln.Trim().StartsWith("#"))
                        .Select(ln => ln.Contains("private void RunScript(") ? ln.Replace(", ref object ", ", out object ") : ln)
                        .Aggregate((a, b) => a + "\n" + b);
                    Eto.Forms.Clipboard.Instance.Text = text;
                }
            }
        }
        /// <summary>
        /// Editor button that applies the current text to the component without closing the editor.
        /// </summary>
        private class RunScriptButton : GH_ScriptEditorButton {
            private Component_AbstractScript_Roslyn m_owner;
            private Bitmap m_icon;

            public RunScriptButton(Component_AbstractScript_Roslyn owner) {
                m_owner = owner;
            }

            public override void FormHandleDestroyed(GH_ScriptEditor window) {
                base.FormHandleDestroyed(window);
                m_owner = null;
                if (m_icon != null) {
                    m_icon.Dispose();
                    m_icon = null;
                }
            }

            public override Bitmap Icon {
                get {
                    if (m_icon == null)
                        m_icon = Resources.RunScriptButton_24x24;
                    return m_icon;
                }
            }
            public override bool HighlightOnHover => true;

            public override void PopulateTooltip(object sender, GH_TooltipDisplayEventArgs e) {
                e.Icon = Icon;
                e.Title = "Run Script";
                e.Text = "Run the current script without closing the editor";
            }

            public override void RespondToMouseDown(GH_ScriptEditor window, MouseEventArgs e) {
                // The returned task is not awaited; SourceCodeChanged then fetches the text itself
                // through GetSourceCodeAsync.
                window.CacheCurrentScriptAsync();
                if (m_owner != null)
                    m_owner.SourceCodeChanged(window);
            }
        }

        /// <summary>
        /// Adds the script's own ClippingBox to the base box when it is valid, so geometry drawn by
        /// the script is not clipped in previews.
        /// </summary>
        public override BoundingBox ClippingBox {
            get {
                var bbox = base.ClippingBox;
                if (ScriptAssembly != null && ScriptAssembly.Instance != null) {
                    var bbox2 = ScriptAssembly.Instance.ClippingBox;
                    if (bbox2.IsValid)
                        bbox.Union(bbox2);
                }
                return bbox;
            }
        }

        /// <summary>
        /// The script's own mesh preview is drawn after the component's base preview.
        /// </summary>
        public override void DrawViewportMeshes(IGH_PreviewArgs args) {
            base.DrawViewportMeshes(args);
            if (ScriptAssembly != null && ScriptAssembly.Instance != null)
                ScriptAssembly.Instance.DrawViewportMeshes(args);
        }

        /// <summary>
        /// The script's own wire preview is drawn after the base wires, the same way as the meshes.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args) {
            base.DrawViewportWires(args);
            if (ScriptAssembly != null && ScriptAssembly.Instance != null)
                ScriptAssembly.Instance.DrawViewportWires(args);
        }

        #region I/O
        /// <summary>
        /// Creates two script variables and renames them x and y, overwriting the unique nicknames
        /// CreateParameter invented.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            var p0 = CreateParameter(GH_ParameterSide.Input, 0);
            var p1 = CreateParameter(GH_ParameterSide.Input, 1);
            p0.NickName = "x";
            p1.NickName = "y";

            pManager.AddParameter(p0);
            pManager.AddParameter(p1);
        }
        /// <summary>
        /// Registers out at index 0 and one generic output after it. CreateParameter ignores the
        /// index it is given. VariableParameterMaintenance then sets names and descriptions.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddTextParameter("out", "out", "Print, Reflect and Error streams", GH_ParamAccess.list);
            var p1 = CreateParameter(GH_ParameterSide.Output, 1);
            pManager.AddParameter(p1);
            VariableParameterMaintenance();
        }

        /// <summary>
        /// Nothing may be inserted above out, which keeps out at index 0 where HasOutParameter
        /// checks.
        /// </summary>
        public bool CanInsertParameter(GH_ParameterSide side, int index) {
            if (side == GH_ParameterSide.Output
                && HasOutParameter
                && index == 0)
                return false;
            return true;
        }

        /// <summary>
        /// Any parameter may be removed, out included; DestroyParameter then drops the compiled
        /// script.
        /// </summary>
        public bool CanRemoveParameter(GH_ParameterSide side, int index) {
            return true;
        }

        /// <summary>
        /// Every new parameter invalidates the compiled script. Inputs are Param_ScriptVariable,
        /// the type GetListFromParameter and GetTreeFromParameter cast to, with a nickname unique
        /// among current inputs drawn from "xyzuvw". Outputs are generic objects named from
        /// "ABCDEF".
        /// </summary>
        public IGH_Param CreateParameter(GH_ParameterSide side, int index) {
            ScriptAssembly = null;
            switch (side) {
                case GH_ParameterSide.Input:
                    Param_ScriptVariable result = new Param_ScriptVariable();
                    result.NickName = GH_ComponentParamServer.InventUniqueNickname("xyzuvw", Params.Input);
                    return result;
                case GH_ParameterSide.Output:
                    Param_GenericObject result2 = new Param_GenericObject();
                    result2.NickName = GH_ComponentParamServer.InventUniqueNickname("ABCDEF", Params.Output);
                    return result2;
                default:
                    return null;
            }
        }

        public bool DestroyParameter(GH_ParameterSide side, int index) {
            ScriptAssembly = null;
            return true;
        }

        /// <summary>
        /// Keeps each parameter's Name equal to its NickName and rebuilds descriptions. Script
        /// inputs are set to optional, tree-capable and hint-enabled, with the subclass hint list.
        /// The output loop starts at FirstOutputIndex, so the name and description of out stay
        /// untouched. The method ends by dropping the compiled script.
        /// </summary>
        public void VariableParameterMaintenance() {
            for (int i = 0; i <= Params.Input.Count - 1; i++) {
                var p0 = Params.Input[i];
                p0.Name = p0.NickName;
                p0.Description = string.Format("Script Variable {0}", p0.NickName);

                var param = p0 as Param_ScriptVariable;
                if (param != null) {
                    param.AllowTreeAccess = true;
                    param.Optional = true;
                    param.ShowHints = true;
                    param.Hints = AvailableTypeHints;
                }
            }

            for (int x = FirstOutputIndex; x <= Params.Output.Count - 1; x++) {
                var p1 = Params.Output[x];
                p1.Name = p1.NickName;
                p1.Description = string.Format("Output parameter {0}", p1.NickName);
            }

            ScriptAssembly = null;
        }
        #endregion I/O

        #region Saving/Loading
        /// <summary>
        /// Writes the script source, non-empty tooltip overrides, the out flag and the editor
        /// position (only when positive), then the base component data.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer) {
            if (ScriptSource != null)
                ScriptSource.Write(writer);

            if (!string.IsNullOrEmpty(TooltipText)) {
                writer.SetString("TooltipTextOverride", TooltipText);
            }

            if (!string.IsNullOrEmpty(TooltipDesc)) {
                writer.SetString("TooltipDescriptionOverride", TooltipDesc);
            }

            writer.SetBoolean("OutParameter", HasOutParameter);

            if (m_editorPosition.X > 0 && m_editorPosition.Y > 0)
                writer.SetDrawingPoint("EditorPosition", m_editorPosition);

            return base.Write(writer);
        }

        /// <summary>
        /// Replaces ScriptSource entirely with what the file holds. A null or empty ScriptCode is
        /// normalized to an empty string before later comparisons.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader) {
            ScriptSource = new ScriptSource();
            ScriptSource.Read(reader);

            if (string.IsNullOrEmpty(ScriptSource.ScriptCode))
                ScriptSource.ScriptCode = string.Empty;

            m_editorPosition = new System.Drawing.Point(-1, -1);
            if (reader.ItemExists("EditorPosition"))
                m_editorPosition = reader.GetDrawingPoint("EditorPosition");

            // flag starts as the current state, so a file without "OutParameter" keeps out exactly
            // as the constructor registered it.
            bool flag = HasOutParameter;
            reader.TryGetBoolean("OutParameter", ref flag);

            // When the file disagrees, out is added at index 0 or removed before base.Read loads
            // the parameter data.
            if (flag != HasOutParameter) {
                if (flag) {
                    Param_String param = new Param_String();
                    param.Access = GH_ParamAccess.item;
                    param.NickName = "out";
                    param.Name = "out";
                    param.Description = "Print, Reflect and Error streams";
                    Params.RegisterOutputParam(param, 0);
                } else {
                    Params.UnregisterOutputParameter(Params.Output[0], true);
                }
            }

            // Clears stale messages and the compiled script, so the next solve recompiles or takes
            // the loaded code's type from the cache.
            CompilerErrors.Clear();

            ScriptAssembly = null;
            // Tooltips are reset first so keys absent from the file leave them empty instead of
            // keeping earlier values; the reads below write straight into the fields.
            TooltipText = string.Empty;
            TooltipDesc = string.Empty;

            reader.TryGetString("TooltipTextOverride", ref m_tooltipText);

            reader.TryGetString("TooltipDescriptionOverride", ref m_tooltipDesc);

            return base.Read(reader);
        }
        #endregion
    }
}
