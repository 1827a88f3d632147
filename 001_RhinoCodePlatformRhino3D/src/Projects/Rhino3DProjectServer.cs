/*
 * Acts as the Rhino-side project server, routing string endpoints to handlers that read plugin
 * projects, run project commands, load and dispose Grasshopper component scripts, and render
 * icons. The first run of a project id builds the code with its assembly and library references
 * and caches it in a dictionary, so later runs skip that work. Each run gets a fresh RunContext.
 * That context carries the command, document, run mode and an interactive flag as inputs, plus a
 * command-result output that is copied back to the caller as "commandResult". Cached Grasshopper
 * codes have their caches expired whenever the active document changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Grasshopper.Kernel;
using RhinoCodeEditor.Extensions;
using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH.Context;
using RhinoCodePlatform.GH1;
using RhinoCodePlatform.Projects;
using RhinoCodePlatform.Projects.UI;
using RhinoCodePlatform.Rhino3D.Languages;
using RhinoCodePlatform.Rhino3D.Languages.GH1;
using Rhino;
using Rhino.Runtime.Code;
using Rhino.Commands;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Display;
using RhinoCodePlatform.Rhino3D.Projects.Plugin;

namespace RhinoCodePlatform.Rhino3D.Projects;

public sealed class Rhino3DProjectServer : BaseRhino3DProjectServer
{
    #region constants

    /// <summary>
    /// These names are the inputs and the output that PrepareContext writes into every run context
    /// and that GetArguments advertises to scripts.
    /// </summary>
    public const string RHINO_COMMAND_ARGNAME = "__rhino_command__";
    public const string RHINO_COMMAND_RESULT_ARGNAME = "__rhino_command_result__";
    public const string RHINO_DOCUMENT_ARGNAME = "__rhino_doc__";
    public const string RHINO_RUNMODE_ARGNAME = "__rhino_runmode__";
    public const string RHINO_ISINTERACTIVE_ARGNAME = "__is_interactive__";

    #endregion

    #region icon creation

    /// <summary>
    /// These static params are shared, so every GetArguments call yields the same five instances.
    /// </summary>
    private static readonly Param s_rhinoCommandParam = new(RHINO_COMMAND_ARGNAME, typeof(Command), true);
    private static readonly Param s_rhinoDocParam = new(RHINO_DOCUMENT_ARGNAME, typeof(RhinoDoc), true);
    private static readonly Param s_rhinoRunModeParam = new(RHINO_RUNMODE_ARGNAME, typeof(RunMode), true);
    /// <summary>
    /// Despite its name, this param carries the boolean interactive flag, which is true only when
    /// the run mode is Interactive.
    /// </summary>
    private static readonly Param s_rhinoRunModeZeroCommand = new(RHINO_ISINTERACTIVE_ARGNAME, typeof(bool), true);
    private static readonly Param s_rhinoCommandResultParam = new(RHINO_COMMAND_RESULT_ARGNAME, typeof(Result), true);

    /// <summary>
    /// Renders the svg through GetIcon, encodes it as PNG into memory, and wraps those bytes in a
    /// Bitmap of the given size. It returns false only when the encoded stream is empty.
    /// </summary>
    public static bool TryRenderSvg(Svg svg, int size, out Bitmap bitmap)
    {
        // The out value must be assigned on every path, and it stays null when the method returns
        // false.
        bitmap = null!;
        var image = GetIcon(svg, size);
        using var stream = new MemoryStream();
        image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
        var bytes = stream.ToArray();
        if (bytes.Length > 0)
        {
            bitmap = new Bitmap(bytes, size);
            return true;
        }

        return false;
    }

    #endregion

    #region properties

    /// <summary>
    /// Every construction subscribes to ActiveDocumentChanged in the constructor, so this shared
    /// instance is the one whose cache reacts to document switches.
    /// </summary>
    public static Rhino3DProjectServer Instance { get; } = new();
    /// <summary>
    /// This command is passed as the command input whenever no command is supplied, in the
    /// IScriptCommand overload of PrepareContext and in the parameterless TryPrepareContext.
    /// </summary>
    public static Command MockCommand { get; } = new ProjectCommand_00000000();

    public override IPlatform Platform => Rhino3DPlatform.Instance;

    /// <summary>
    /// Maps a project id to its built code. Entries are added by TryRun on the first successful
    /// build, reused on later runs, and only expired, never removed, on document change.
    /// </summary>
    private readonly Dictionary<Guid, Code> _cachedCodes = new();

    #endregion

    #region constructor

    public Rhino3DProjectServer()
    {
        // set eto localize string in order to restore proper values
        Localization.Localizer = Rhino.UI.Localization.LocalizeString;
        // subscribe to active document changes to reset cached code if needed
        RhinoDoc.ActiveDocumentChanged += OnRhinoActiveDocChanged;
    }

    #endregion

    #region server compliance

    public override IProject CreateProject()
    {
        return new Rhino3DProjectEditable();
    }

    /// <summary>
    /// Unknown endpoints fall through to false. The two GH icon endpoints share TryGetGH1Icon and
    /// differ only in the pixel size they pass.
    /// </summary>
    public override bool TryInvoke(string endpoint, InvokeContext context)
    {
        switch (endpoint)
        {
            case "plugins/v1/deserialize":
                return TryDeserializeProject(context);
            case "plugins/v1/run":
                return TryRun(context);
            case "plugins/v1/gh/deserialize":
                return TryDeserializeGHScript(context);
            case "plugins/v1/gh/dispose":
                return TryDisposeGHScript(context);
            case "plugins/v1/icon/gh/assembly":
                return TryGetGH1Icon(context, Rhino3DProject.GH1AssemblyIconSize);
            case "plugins/v1/icon/gh/category":
                return TryGetGH1Icon(context, Rhino3DProject.GH1AssemblyCategoryIconSize);
            case "plugins/v1/icon/gh/script":
                return TryGetGH1ScriptIcon(context);
        }

        return false;
    }

    public RunContext CreateContext(string name = null)
    {
        // Every command run restores packages, resets streams, and does not record document undo.
        var context = new RunContext(name, true, true)
        {
            RestorePackages = true,
            ResetStreamsPolicy = ResetStreamPolicy.Reset,
            ProgressReporter = new RhinoProgressBarRestoreReporter(200),
            RecordDocumentUndo = false,
        };

        // TryPrepareContext sets this same option as well, so contexts prepared by either path
        // carry it.
        context.Options["grasshopper.runner.asCommand"] = true;
        return context;
    }

    /// <summary>
    /// TryRun uses this overload. It writes the Rhino inputs and turns on AutoApplyParams on top of
    /// the base settings.
    /// </summary>
    public RunContext CreateContext(Command command, RhinoDoc doc, RunMode mode, string name = null)
    {
        var context = CreateContext(name);
        PrepareContext(context, command, doc, mode);
        context.AutoApplyParams = true;
        return context;
    }

    public void PrepareContext(RunContext context, IScriptCommand cmdScript)
    {
        // A null command falls back to MockCommand and a null document falls back to the active
        // document.
        PrepareContext(context, cmdScript.Command ?? MockCommand, cmdScript.Document ?? RhinoDoc.ActiveDoc, cmdScript.Mode);

        // Other servers may add their own inputs for the script's language. This server is skipped
        // because its TryPrepareContext would overwrite the inputs just set with MockCommand, the
        // active document and Interactive mode.
        if (RhinoCode.ProjectServers.Count > 1)
            foreach (var server in RhinoCode.ProjectServers.Query())
                if (server is not Rhino3DProjectServer)
                {
                    server.TryPrepareContext(cmdScript.LanguageSpec, context);
                }
    }

    /// <summary>
    /// Arguments do not depend on language or project; both overloads return the same five params.
    /// </summary>
    public override IEnumerable<Param> GetArguments(Rhino.Runtime.Code.Languages.LanguageSpec languageSpec)
    {
        return GetArguments();
    }

    public override IEnumerable<Param> GetArguments(IProject project, Code code)
    {
        return GetArguments();
    }

    /// <summary>
    /// The language and project are ignored, and preparation always uses MockCommand, the active
    /// document and Interactive mode.
    /// </summary>
    public override bool TryPrepareContext(Rhino.Runtime.Code.Languages.LanguageSpec languageSpec, RunContext context)
    {
        return TryPrepareContext(context);
    }

    public override bool TryPrepareContext(IProject project, Code code, RunContext context)
    {
        return TryPrepareContext(context);
    }

    #endregion

    #region server implementation

    /// <summary>
    /// Yields in this fixed order: command, document, run mode, interactive flag, command result.
    /// </summary>
    private static IEnumerable<Param> GetArguments()
    {
        yield return s_rhinoCommandParam;
        yield return s_rhinoDocParam;
        yield return s_rhinoRunModeParam;
        yield return s_rhinoRunModeZeroCommand;
        yield return s_rhinoCommandResultParam;
    }

    private static bool TryPrepareContext(RunContext context)
    {
        PrepareContext(context, MockCommand, RhinoDoc.ActiveDoc, RunMode.Interactive);
        context.Options["grasshopper.runner.asCommand"] = true;
        return true;
    }

    private static void PrepareContext(RunContext context, Command command, RhinoDoc doc, RunMode mode)
    {
        context.Inputs.Set(RHINO_COMMAND_ARGNAME, command, false, false);
        context.Inputs.Set(RHINO_DOCUMENT_ARGNAME, doc, false, false);
        context.Inputs.Set(RHINO_RUNMODE_ARGNAME, mode, false, false);
        // The flag is derived from the mode: Interactive gives true, and any other run mode gives
        // false.
        context.Inputs.Set(RHINO_ISINTERACTIVE_ARGNAME, mode == RunMode.Interactive, false, false);
        // The result is preset to Success, so a script that never sets it still reports Success
        // through CaptureAndReport.
        context.Outputs.Set(RHINO_COMMAND_RESULT_ARGNAME, Result.Success, true, true);
    }

    private bool TryDeserializeProject(InvokeContext context)
    {
        // Every scripting language is started before the project inputs are read.
        Registrar.StartScriptingLanguages(Rhino.Runtime.Code.Languages.LanguageSpec.Any, true);

        // If any of the three inputs is missing, the method returns false without logging
        // anything.
        if (!context.Inputs.TryGet("projectAssembly", out Assembly assembly) ||
            !context.Inputs.TryGet("projectId", out Guid projectId) ||
            !context.Inputs.TryGet("projectData", out string projectData))
        {
            return false;
        }

        try
        {
            // The data decrypts into an editable project, and its library events are switched off
            // before the project is handed back.
            var project = Rhino3DProject.DecryptProject<Rhino3DProjectEditable>(projectData);
            project.Libraries.Events = false;
            context.Outputs["project"] = project;
            return true;
        }
        catch (LoadAssemblyException e)
        {
            RhinoCode.Logger.Error($"Error loading rhino3d plugin resource | {e}");
            RhinoApp.WriteLine(string.Format(Rhino.UI.Localization.LocalizeString("Error loading plugin {0} ({1}) | {2}", 33), assembly.GetName().Name, projectId, e));
        }
        catch (Exception e)
        {
            RhinoCode.Logger.Error($"Error loading rhino3d plugin | {e}");
            RhinoApp.WriteLine(string.Format(Rhino.UI.Localization.LocalizeString("Error loading plugin {0} ({1}) | {2}", 34), assembly.GetName().Name, projectId, e));
        }

        return false;
    }

    private bool TryRun(InvokeContext invokeCtx)
    {
        if (!invokeCtx.Inputs.TryGet("command", out Command command) ||
            !invokeCtx.Inputs.TryGet("project", out Rhino3DProject project) ||
            !invokeCtx.Inputs.TryGet("projectId", out Guid projectId) ||
            !invokeCtx.Inputs.TryGet("doc", out RhinoDoc doc) ||
            !invokeCtx.Inputs.TryGet("runMode", out RunMode runMode))
        {
            return false;
        }

        try
        {
            // Only the first run of a project id builds the code. Later runs reuse the cached
            // object together with its references and permissions.
            if (!_cachedCodes.TryGetValue(projectId, out var code))
            {
                if (project.Find(projectId) is { } projCode)
                {
                    code = projCode.CreateCode();
                    // Staging and storing are disabled on the built code.
                    code.Permissions.AllowStage = false;
                    code.Permissions.AllowStore = false;

                    // The command's runtime type selects which assembly and library references the
                    // project supplies.
                    var commandType = command.GetType();

                    // The command's own assembly is always referenced, whether or not any project
                    // references load.
                    code.References.Add(commandType.Assembly);
                    // A reference is added only if it loads; failed loads are skipped silently.
                    foreach (var reference in project.GetAssemblyReferences(commandType))
                        if (reference.TryLoad())
                            code.References.Add(reference);

                    // Library references come as pairs: the library is always added, but its
                    // paired assembly reference only if it loads.
                    foreach (var reference in project.GetLibraryReferences(commandType))
                    {
                        code.Libraries.Add(reference.Item1);
                        if (reference.Item2.TryLoad()) code.References.Add(reference.Item2);
                    }

                    // The code is cached only after a successful build. If the id is not found,
                    // nothing is stored, so the next run looks it up again.
                    _cachedCodes[projectId] = code;
                }
                else
                {
                    RhinoApp.WriteLine(string.Format(Rhino.UI.Localization.LocalizeString("Can not find command \"{0}\"", 70), projectId));
                    return false;
                }
            }

            // A new context is built for every run, so inputs and the preset Success result never
            // leak between runs that share cached code.
            var runCtx = CreateContext(command, doc, runMode);

            // The run is async only when the code's exec specs ask for it, defaulting to false.
            // The async task is not awaited, so TryRun returns true at once and the result is
            // reported when the task finishes.
            if (code.Text.GetExecSpecs().GetAsyncOrDefault(false))
                RunAsyncAndReport(command, project, code, runCtx, invokeCtx);
            else
                RunAndReport(command, project, code, runCtx, invokeCtx);

            // True means the run was started; the script's own outcome travels through
            // "commandResult".
            return true;
        }
        catch (Exception e)
        {
            RhinoCode.Logger.Error($"Error executing command \"{command.EnglishName}\" of project \"{project.Identity}\" | {e}");
            RhinoApp.WriteLine(string.Format(Rhino.UI.Localization.LocalizeString("Error occured running command \"{0}\" | {1}", 71), projectId, e));
        }

        return false;
    }

    /// <summary>
    /// Because no caller observes the returned task, every exception is caught inside this method.
    /// </summary>
    private static async Task RunAsyncAndReport(Command command, IProject project, Code code, RunContext runCtx, InvokeContext invokeCtx)
    {
        try
        {
            await code.RunAsync(runCtx);

            // logging
            CaptureAndReport(command, project, runCtx, invokeCtx, true);
        }
        catch (ExitException e)
        {
            invokeCtx.Outputs.Set("commandResult", (Result)e.ExitCode, true, true);
        }
        catch (Exception e)
        {
            RhinoCode.Logger.Error($"Error executing command \"{command.EnglishName}\" of project \"{project.Identity}\" | {e}");
            RhinoApp.WriteLine(string.Format(Rhino.UI.Localization.LocalizeString("Error occured running command \"{0}\" | {1}", 71), code.Id, e));
        }
    }

    /// <summary>
    /// This mirrors RunAsyncAndReport but blocks until the code finishes.
    /// </summary>
    private static void RunAndReport(Command command, IProject project, Code code, RunContext runCtx, InvokeContext invokeCtx)
    {
        try
        {
            code.Run(runCtx);

            // logging
            CaptureAndReport(command, project, runCtx, invokeCtx, false);
        }
        catch (ExitException e)
        {
            invokeCtx.Outputs.Set("commandResult", (Result)e.ExitCode, true, true);
        }
        catch (Exception e)
        {
            RhinoCode.Logger.Error($"Error executing command \"{command.EnglishName}\" of project \"{project.Identity}\" | {e}");
            RhinoApp.WriteLine(string.Format(Rhino.UI.Localization.LocalizeString("Error occured running command \"{0}\" | {1}", 71), code.Id, e));
        }
    }

    /// <summary>
    /// Copies the script's result output, normally preset to Success, into "commandResult" and logs
    /// an info line. If the output is absent, nothing is copied and the log shows the default
    /// Result.
    /// </summary>
    private static void CaptureAndReport(Command command, IProject project, RunContext runCtx, InvokeContext invokeCtx, bool isAsync)
    {
        if (runCtx.Outputs.TryGet(RHINO_COMMAND_RESULT_ARGNAME, out Result result))
            invokeCtx.Outputs.Set("commandResult", result, true, true);

        // The prefix yields log text such as: Executed async command "X".
        var msg = isAsync ? "async " : string.Empty;
        RhinoCode.Logger.Info($"Executed {msg}command \"{command.EnglishName}\" of project \"{project.Identity}\" ({result})");
    }

    /// <summary>
    /// Decrypts the script data, loads its references against the component, and returns the script
    /// as the "script" output. Missing inputs or any failure give false.
    /// </summary>
    private static bool TryDeserializeGHScript(InvokeContext context)
    {
        // get data
        if (!context.Inputs.TryGet("component", out GH_Component component) ||
            !context.Inputs.TryGet("project", out Rhino3DProject project) ||
            !context.Inputs.TryGet("scriptData", out string scriptData))
        {
            return false;
        }

        // try load
        try
        {
            var script = Rhino3DProject.DecryptProject<IGrasshopper1Script>(scriptData);
            PrepareScript(project, script, component);
            context.Outputs["script"] = script;
            return true;
        }
        catch (Exception e)
        {
            RhinoCode.Logger.Error($"Error loading grasshopper3d plugin component | {e}");
            RhinoApp.WriteLine(string.Format(Rhino.UI.Localization.LocalizeString("Error loading Grasshopper component | {0}", 72), e));
        }

        return false;
    }

    /// <summary>
    /// The component and project inputs are required here even though only the script is disposed.
    /// A dispose failure is logged and gives false.
    /// </summary>
    private static bool TryDisposeGHScript(InvokeContext context)
    {
        // get data
        if (!context.Inputs.TryGet("component", out GH_Component component) ||
            !context.Inputs.TryGet("project", out Rhino3DProject project) ||
            !context.Inputs.TryGet("script", out IGrasshopper1Script script))
        {
            return false;
        }

        // try dispose
        try
        {
            script.Dispose();
            return true;
        }
        catch (Exception e)
        {
            RhinoCode.Logger.Error($"Error disposing grasshopper3d plugin component | {e}");
            RhinoApp.WriteLine(string.Format(Rhino.UI.Localization.LocalizeString("Error unloading Grasshopper component | {0}", 4), e));
        }

        return false;
    }

    /// <summary>
    /// Uses the same reference rules as TryRun, keyed by the component's runtime type. The calls
    /// then run in order: Prepare, then inputs, outputs and attributes registered on the component.
    /// </summary>
    private static void PrepareScript(Rhino3DProject project, IGrasshopper1Script script, GH_Component component)
    {
        var componentType = component.GetType();

        foreach (var reference in project.GetAssemblyReferences(componentType))
            if (reference.TryLoad())
                script.References.Add(reference);

        foreach (var reference in project.GetLibraryReferences(componentType))
        {
            script.Libraries.Add(reference.Item1);
            if (reference.Item2.TryLoad()) script.References.Add(reference.Item2);
        }

        script.Prepare();
        script.RegisterInputs(component);
        script.RegisterOutputs(component);
        script.CreateAttributes(component);
    }

    /// <summary>
    /// Renders a square light-appearance image, so size 24 gives a 24x24 System.Drawing bitmap. A
    /// null svg gives null.
    /// </summary>
    private static System.Drawing.Bitmap GetIcon(Svg svg, int size)
    {
        if (svg is null) return null;

        var etoSize = new Eto.Drawing.Size(size, size);
        var etoBitmap = svg.ToEtoBitmap(etoSize, Appearance.Light);
        return etoBitmap.ToSD();
    }

    /// <summary>
    /// Returns false when no icon data is given, the decrypted set is null, or its light image is
    /// not an Svg.
    /// </summary>
    private static bool TryGetGH1Icon(InvokeContext context, int size)
    {
        // try to get img data
        if (!context.Inputs.TryGet("iconData", out string imgData)) return false;

        try
        {
            var img = Rhino3DProject.DecryptProject<ImageSet>(imgData);
            if (img is not null)
                if (img.Light is Svg svg)
                {
                    context.Outputs["icon"] = GetIcon(svg, size);
                    return true;
                }
        }
        catch (Exception e)
        {
            RhinoCode.Logger.Error($"Error deserializing bitmap | {e}");
            RhinoApp.WriteLine(string.Format(Rhino.UI.Localization.LocalizeString("Error loading Grasshopper icon | {0}", 73), e));
        }

        return false;
    }

    /// <summary>
    /// A cached script input takes priority. The icon data is read only when no script is given, so
    /// a script whose light image is not an Svg returns false without trying the data.
    /// </summary>
    private static bool TryGetGH1ScriptIcon(InvokeContext context)
    {
        // try grab cached script
        if (context.Inputs.TryGet("script", out IGrasshopper1Script script))
        {
            try
            {
                if (script.Image.Light is Svg svg)
                {
                    context.Outputs["icon"] = GetIcon(svg, Rhino3DProject.GH1CommandIconSize);
                    return true;
                }
            }
            catch (Exception e)
            {
                RhinoCode.Logger.Error($"Error converting svg to bitmap | {e}");
                RhinoApp.WriteLine(string.Format(Rhino.UI.Localization.LocalizeString("Error loading Grasshopper component icon | {0}", 75), e));
            }
        }
        // else read from string
        else if (context.Inputs.TryGet("iconData", out string imgData))
        {
            try
            {
                var img = Rhino3DProject.DecryptProject<ImageSet>(imgData);
                if (img.Light is Svg svg)
                {
                    context.Outputs["icon"] = GetIcon(svg, Rhino3DProject.GH1CommandIconSize);
                    return true;
                }
            }
            catch (Exception e)
            {
                RhinoCode.Logger.Error($"Error converting svg to bitmap | {e}");
                RhinoApp.WriteLine(string.Format(Rhino.UI.Localization.LocalizeString("Error loading Grasshopper component icon | {0}", 75), e));
            }
        }

        return false;
    }

    #endregion

    #region rhino event handling

    /// <summary>
    /// Only Grasshopper1Code entries are expired. Every entry stays in the dictionary, so the same
    /// code objects are reused afterwards.
    /// </summary>
    private void OnRhinoActiveDocChanged(object sender, DocumentEventArgs e)
    {
        // when a new rhino document is made active
        // expire cached grasshopper code in case the references have changed
        foreach (var code in _cachedCodes.Values.OfType<Grasshopper1Code>())
            code.ExpireCache();
    }

    #endregion
}
