using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Collections.Generic;

using Eto.Forms;
using Rhino;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using RhinoCodeEditor;

namespace RhinoCodePlatform.Rhino3D.Languages
{
  static class RuntimeSupport
  {

    public const string PYTHON_KEEP_SCOPE_FLAG = "python.keepScope";
    public const string GRASSHOPPER_RUN_AS_COMMAND_FLAG = "grasshopper.runner.asCommand";

    /// <summary>
    /// Expire all GH components between each update of the document.
    /// </summary>
    public const string GRASSHOPPER_RUN_EXPIRE_ALL = "grasshopper.runner.expireAll";

    /// <summary>
    /// When object ID is sent with Run or Debug, we skip checking
    /// error state of the document.
    /// </summary>
    public const string GRASSHOPPER_RUN_SKIP_ERRORS = "grasshopper.runner.skipErrors";

    /// <summary>
    /// When a component produces a warning after running during debug, the debugger
    /// will break. This also applies to errors.
    /// </summary>
    public const string GRASSHOPPER_RUN_WARNINGS_ARE_ERRORS = "grasshopper.runner.warningsAreErrors";

    /// <summary>
    /// Compile and show Grasshopper documentation GH_KernelDocumentation object.
    /// </summary>
    public const string GRASSHOPPER_RUN_EXTRACT_DOC = "grasshopper.runner.extractDoc";

    /// <summary>
    /// Uses the host culture only when the editor config asks for it, and otherwise the platform
    /// default culture.
    /// </summary>
    public static void ApplyCulture(ILanguage language)
    {
      language.Runtime.CurrentCulture = CodeEditor.Configs.GetUseHostCultureOrDefault()?
        Rhino3DPlatform.GetCurrentCulture() : Rhino3DPlatform.GetDefaultCulture();
    }

    /// <summary>
    /// Registers the modules offered for completion. The "rhinocode" module is added only when spec
    /// matches Python 3.
    /// </summary>
    public static void ApplyPythonConfigs(LanguageSpec spec, PythonLanuageConfigs configs)
    {
      // Setup module completions
      configs.Server.Completion.Modules.Add("rhinoscriptsyntax");
      configs.Server.Completion.Modules.Add("scriptcontext");
      configs.Server.Completion.Modules.Add("ghpythonlib");
      configs.Server.Completion.Modules.Add("Rhino");
      configs.Server.Completion.Modules.Add("System");
      configs.Server.Completion.Modules.Add("Eto");
      if (LanguageSpec.Python3.Matches(spec))
        configs.Server.Completion.Modules.Add("rhinocode");
    }

    /// <summary>
    /// Adds every assembly from GetCompileReferences to the runtime's references, in the order they
    /// are yielded.
    /// </summary>
    public static void ApplyRuntimeReferences(IRuntime runtime)
    {
      foreach (var reference in GetCompileReferences())
        runtime.References.Add(reference);
    }

    /// <summary>
    /// Posts ResetEscape to the UI thread asynchronously. Nothing happens when no Eto application
    /// instance exists yet.
    /// </summary>
    public static void PreparePythonHost()
    {
      Eto.Forms.Application.Instance?.InvokeAsync(() =>
      {
        TelteRaPythonHost.ResetEscape();
      });
    }

    /// <summary>
    /// Lists the framework, Eto and Rhino assemblies that compiled scripts can reference, ending
    /// with this assembly so scripts can use its public types.
    /// </summary>
    public static IEnumerable<CompileReference> GetCompileReferences()
    {
      yield return CompileReference.FromAssembly(typeof(Parallel).Assembly);
      yield return CompileReference.FromAssembly(typeof(System.Windows.Forms.Appearance).Assembly);
      yield return CompileReference.FromAssembly(typeof(System.Drawing.Color).Assembly);
      yield return CompileReference.FromAssembly(typeof(System.Drawing.Bitmap).Assembly);
      yield return CompileReference.FromAssembly(typeof(Eto.Drawing.Color).Assembly);
      yield return CompileReference.FromAssembly(typeof(Eto.Forms.Application).Assembly);
      yield return CompileReference.FromAssembly(typeof(RhinoApp).Assembly);
      yield return CompileReference.FromAssembly(typeof(Rhino.UI.RhinoEtoApp).Assembly);

      // Add this assembly.
      yield return CompileReference.FromAssembly(typeof(RuntimeSupport).Assembly);
    }

    /// <summary>
    /// AppData paths come first and configured user paths after them, so the earlier entries take
    /// precedence wherever lookup order matters.
    /// </summary>
    public static void ApplySearchPaths(ILanguage language)
    {
      LanguageSpec spec = language.Id;

      // Collect and update search paths
      var searchPaths = new List<string>();
      searchPaths.AddRange(GetAppDataSearchPaths(spec));
      searchPaths.AddRange(CodeEditor.Configs.GetSearchPaths(spec).Select(sp => sp.Path));
      // Replaces the language's search paths with this list rather than appending to the existing
      // ones.
      language.Environs.SetSearchPaths(searchPaths);
    }

    /// <summary>
    /// Get search paths from user and system AppData scripts directories.
    /// </summary>
    private static IEnumerable<string> GetAppDataSearchPaths(LanguageSpec spec)
    {
      // Get search paths from user AppData
      string userAppData = RhinoApp.GetDataDirectory(true, false);
      // The user scripts folder and its configured extra paths are yielded only if that folder
      // exists on disk.
      string userScriptsDir = Path.Combine(userAppData, "scripts");
      if (Directory.Exists(userScriptsDir))
      {
        RhinoCode.Logger.Info($"Added {spec} search path: {userScriptsDir}");
        yield return userScriptsDir;

        // Additional AppData search paths for this language non-plugin specific
        foreach (var path in CodeEditor.Configs.GetSearchPaths(spec, userScriptsDir).Select(sp => sp.Path))
        {
          RhinoCode.Logger.Info($"Added {spec} search path: {path}");
          yield return path;
        }
      }

      // Get search paths from system AppData
      string sysAppData = RhinoApp.GetDataDirectory(false, false);
      // The system scripts folder is yielded after the user one, so user scripts come earlier in
      // the search order.
      string sysScriptsDir = Path.Combine(sysAppData, "scripts");
      if (Directory.Exists(sysScriptsDir))
      {
        RhinoCode.Logger.Info($"Added {spec} search path: {sysScriptsDir}");
        yield return sysScriptsDir;

        // Additional system AppData search paths for this language non-plugin specific
        foreach (var path in CodeEditor.Configs.GetSearchPaths(spec, sysScriptsDir).Select(sp => sp.Path))
        {
          RhinoCode.Logger.Info($"Added {spec} search path: {path}");
          yield return path;
        }
      }

    }
  }

}
