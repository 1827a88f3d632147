using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mime;
using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.Commands;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Storage;

using Command = Rhino.Commands.Command;

using RhinoCodePlatform.Rhino3D.Languages;
using RhinoCodePlatform.Rhino3D.Languages.CSharp;
using RhinoCodePlatform.Rhino3D.Languages.GH1;
using RhinoCodePlatform.Rhino3D.Languages.Markdown;
using RhinoCodePlatform.Rhino3D.Languages.Python2;
using RhinoCodePlatform.Rhino3D.Languages.Python3;
using RhinoCodePlatform.Rhino3D.Languages.Text;
using RhinoCodePlatform.Rhino3D.Models;
using RhinoCodePlatform.Rhino3D.Projects;
using RhinoCodePlatform.Rhino3D.Storages;

using ContainerControl = Eto.Forms.Control;

namespace RhinoCodePlatform.Rhino3D;

/// <summary>
/// Rhino-hosted platform. Create builds the single Instance, and the static Rhino event handlers
/// forward to it, so they assume Create succeeded first.
/// </summary>
public class Rhino3DPlatform : Rhino.Runtime.Code.Platform.Platform
{
  #region static methods

  /// <summary>
  /// Gets the default invariant culture.
  /// </summary>
  /// <returns>The invariant culture.</returns>
  public static CultureInfo GetDefaultCulture()
  {
    return CultureInfo.InvariantCulture;
  }

  /// <summary>
  /// Gets the current culture from Rhino settings.
  /// </summary>
  /// <returns>The current culture</returns>
  public static CultureInfo GetCurrentCulture()
  {
    // Follows the Rhino appearance language setting. An identifier that is not a known culture
    // makes GetCultureInfo throw.
    return CultureInfo.GetCultureInfo(ApplicationSettings.AppearanceSettings.LanguageIdentifier);
  }

  #endregion

  #region static fields

  /// <summary>
  /// Both caches are static and fill on first use. They hold for the process lifetime and are never
  /// cleared.
  /// </summary>
  private static EditorLibrary[] s_libraries = null;
  private static CompileGuard[] s_compileguards = null;

  /// <summary>
  /// Shared between Pause and Resume. Clearing it ends the prompt loop on its next pass.
  /// </summary>
  private bool _pausing = false;

  public static Rhino3DPlatform Instance { get; private set; }

  public static Host InstanceHost { get; } =
    new Host("Rhino3D", RhinoApp.Version);

  #endregion

  #region static initialization method

  /// <summary>
  /// Initialization of Rhino platform.
  /// </summary>
  /// <returns>True on an instantiated platform, false otherwise.</returns>
  /// <remarks>
  /// This method can be never called until the platform is required on startup.
  /// </remarks>
  public static bool Create()
  {
    // Create is idempotent. A second call reports success without re-registering event handlers.
    if (Instance != null)
    {
      return true;
    }

    try
    {
      // Instance is only assigned when construction succeeds, so a failed construction leaves it
      // null and a later Create retries.
      Instance = new Rhino3DPlatform();
    }
    catch (Exception ex)
    {
      RhinoApp.WriteLine($"Error creating Rhino3D platform | {ex}");
      return false;
    }

    try
    {
      // OnLoaded runs here and again from the Initialized handler, so it must tolerate being
      // called twice.
      Instance.OnLoaded();
      RhinoApp.Initialized += OnRhinoAppInitialized;
      RhinoApp.Idle += OnRhinoAppIdle;
      RhinoApp.Closing += OnRhinoAppClosing;
      HostUtils.OnExceptionReport += OnRhinoErrorOccured;
    }
    catch (Exception ex)
    {
      RhinoApp.WriteLine($"Error initializing Rhino3D platform | {ex}");
      // Instance stays set after this failure, so later Create calls return true even though
      // initialization ended in error.
      Instance.Status.EndInit(
        "Error initializing Rhino3D platform",
        new Diagnostic("R3D001", DiagnosticSeverity.Error,
          ex.Message));
      return false;
    }
    RhinoCode.Logger.Info($"Rhino3D Initialized on {RhinoCode.TargetOS} - {RhinoCode.TargetRuntime}");
    return true;
  }

  /// <summary>
  /// Gets the Rhino3D Project Server implementation.
  /// </summary>
  public Rhino3DProjectServer ProjectServer =>
    Rhino3DProjectServer.Instance;

  #endregion

  #region identity

  public override PlatformIdentity Id { get; } =
    new PlatformIdentity(
      "Rhinoceros 3D",
      "Rhino3D",
      Localization.LocalizeString("Rhinoceros 3D platform", 20),
      "rhino3d",
      "teltera.rhino3d.rhino",
      RhinoApp.Version);

  /// <summary>
  /// Gets the file filters for referenced plugin assemblies.
  /// </summary>
  public override IEnumerable<IStorageExtensionFilter> ReferenceFilters { get; } =
    new IStorageExtensionFilter[]
    {
      new StorageExtensionFilter("Rhino Plugin Assembly (*.rhp)", "rhp"),
      new StorageExtensionFilter("Grasshopper Plugin Assembly (*.gha)", "gha"),
    };

  #endregion
  #region overrides

  /// <summary>
  /// Private constructor.
  /// </summary>
  private Rhino3DPlatform()
  {
    // Init begins on construction. It is closed with an error diagnostic in Create if wiring to
    // Rhino fails.
    this.Status.BeginInit();
  }

  public override PlatformOptions Options
  {
    get
    {
      // A new options object is built per read so the internet permission reflects the current
      // Rhino setting.
      return new PlatformOptions()
      {
        CanAccessInternet = RhinoApp.IsInternetAccessAllowed
      };
    }
  }

  /// <summary>
  /// Writes the specified text.
  /// </summary>
  /// <param name="text">The text.</param>
  public override void Write(string text)
  {
    RhinoApp.Write(text);
  }

  /// <summary>
  /// Writes the error text.
  /// </summary>
  /// <param name="text">The text.</param>
  public override void WriteError(string text)
  {
    // Errors go to the same command line output as normal text, with no separate channel.
    RhinoApp.Write(text);
  }

  /// <summary>
  /// Pauses the development until user interaction.
  /// </summary>
  /// <param name="context">The pause context.</param>
  public override void Pause(PauseContext context)
  {
    // Set before queuing the prompt so a Resume arriving before the UI callback runs still clears
    // it.
    _pausing = true;

    // Returns immediately. The prompt runs later on the UI thread, so the caller is not blocked
    // here.
    Eto.Forms.Application.Instance.InvokeAsync(() =>
    {

      using (var go = new GetOption())
      {
        go.EnableTransparentCommands(false);
        go.SetCommandPrompt(context.Message);
        int ok = go.AddOption("Proceed", "P", true);

        // Other get results, such as cancel or typed input, re-show the prompt until Proceed is
        // picked or Resume clears the flag.
        while (_pausing)
        {
          var res = go.Get();

          if (res == Rhino.Input.GetResult.Option && go.Option().Index == ok)
            break;
        }
      }
    });
  }

  public override void Resume()
  {
    // Sends the Proceed option to the pending prompt only while a command is running. Otherwise it
    // just clears the flag.
    if (_pausing && RhinoApp.InCommand > 0)
      RhinoApp.RunScript("Proceed", false);
    _pausing = false;
  }

  /// <summary>
  /// Gets the primary platform document.
  /// </summary>
  public override IPlatformDocument ActiveDocument
  {
    get
    {
      // Wraps the active document in a new object on every read, so callers should not compare
      // instances.
      if (RhinoDoc.ActiveDoc == null)
        return null;
      return new Rhino3DDocument(RhinoDoc.ActiveDoc);
    }
  }

  /// <summary>
  /// Create the platform implementation of debug controls.
  /// </summary>
  /// <returns>The debugger controls.</returns>
  public override IDebugControls CreateDebugControls()
  {
    return new Rhino3DDebugControls();
  }

  public override IEnumerable<CompileReference> References
  {
    get
    {
      // Rhino runtime references come before Grasshopper references.
      foreach (var @ref in RuntimeSupport.GetCompileReferences())
        yield return @ref;

      foreach (var gh in Grasshopper1.GetGrasshopperReferences())
        yield return gh;
    }
  }

  /// <summary>
  /// Gets an enumerable collection of 3D Rhinoceros libraries.
  /// </summary>
  public override IEnumerable<EditorLibrary> EditorLibraries
  {
    get
    {
      if (s_libraries == null)
      {
        s_libraries = EditorLibraryLoader.GetEditorLibraries().ToArray();
      }
      return s_libraries;
    }
  }

  /// <summary>
  /// Gets the list of converters from editor object as input parameter to source.
  /// </summary>
  public override IEnumerable<IParamValueConverter> Converters =>
    Enumerable.Empty<IParamValueConverter>();

  /// <summary>
  /// Gets a list of compiler switches to be defined before compiling code.
  /// </summary>
  public override IEnumerable<CompileGuard> GetCompileGuards(BuildKind buildKind)
  {
    // Computed once per process. The build kind does not affect the result.
    if (s_compileguards == null)
    {
      var list = new List<CompileGuard>();
      var major = RhinoApp.Version.Major;
      // Range(8, major - 7) gives versions 8 through the current major. For major 8 that is only
      // RHINO_8_OR_GREATER, and for 9 it is 8 and 9. A major below 7 makes the count negative and
      // Range throws.
      foreach (var v in Enumerable.Range(8, RhinoApp.Version.Major + 1 - 8))
        list.Add(new CompileGuard($"RHINO_{v}_OR_GREATER", true));

      // For version 8.5, this adds RHINO_8_5 and then RHINO_8.
      list.Add(new CompileGuard($"RHINO_{major}_{RhinoApp.Version.Minor}", true));
      list.Add(new CompileGuard($"RHINO_{major}", true));

      s_compileguards = list.ToArray();
    }

    return s_compileguards;
  }

  /// <summary>
  /// Tries to get the platform assembly path.
  /// </summary>
  /// <param name="name">The assembly name to query.</param>
  /// <param name="path">The assembly path if found.</param>
  public override bool TryGetAssemblyPath(string name, out string path)
  {
    // First look for assembly in the directory of this assembly
    var folder = Path.GetDirectoryName(typeof(Rhino3DPlatform).Assembly.Location);
    // The local directory wins over Rhino's own assemblies when both hold the name.
    path = Path.Combine(folder, name);
    if (File.Exists(path))
      return true;

    // If not, try to get it from the known location in Rhinoceros app.
    return TryGetNativeAssemblyPath(name, out path);
  }


  #endregion
  #region static callbacks

  private static void OnRhinoAppInitialized(object sender, EventArgs e)
  {
    Instance.OnLoaded();
  }

  private static void OnRhinoAppIdle(object sender, EventArgs e)
  {
    Instance.OnIdle();
  }

  private static void OnRhinoAppClosing(object sender, EventArgs e)
  {
    Instance.OnUnloaded();
  }

  private static void OnRhinoErrorOccured(string source, Exception ex)
  {
    if (string.IsNullOrWhiteSpace(source))
      return;
    // Only the "DisplayConduit" source maps to Visual. Every other non-blank source maps to World,
    // and a blank source is dropped.
    var errorSource = PlatfromErrorSource.World;
    if (source == "DisplayConduit")
      errorSource = PlatfromErrorSource.Visual;
    Instance.OnErrored(new PlatfromErrorArgs(source, errorSource, ex));
  }

  /// <summary>
  /// Tries to get the platform assembly path from the known Rhino
  /// installation directory location.
  /// </summary>
  /// <param name="name">The assembly name to query.</param>
  /// <param name="path">The assembly path if found.</param>
  private static bool TryGetNativeAssemblyPath(string name, out string path)
  {
    path = null;

    // Known location under Rhinoceros executable path
    var exeDir = RhinoApp.GetExecutableDirectory().Parent;
    // Resolves to Frameworks beside the parent of the executable folder. The file is not checked
    // for existence, so this always returns true with a path.
    path = Path.Combine(exeDir.FullName, "Frameworks", name);
    return path != null;
  }

  #endregion
}
