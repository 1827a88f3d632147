/*
 * Sets up IronPython for Rhino. The constructor adds the platform references and this assembly.
 * InitRuntime applies the Python configs, then adds two packaged site folders. In the first
 * folder, the listed files are overwritten with embedded sources. After the runtime is ready, an
 * embedded prep script runs once with its scope kept.
 */
using System;
using System.IO;
using Microsoft.Scripting;
using Microsoft.Scripting.Runtime;
using Rhino.Geometry;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Languages.IronPython2;

namespace RhinoCodePlatform.Rhino3D.Languages;

/// <summary>
/// Python Language with focus on Rhino 3D
/// </summary>
sealed class TelteRaPython2 : IronPython<TelteRaPython2Code>
{
  private TelteRaPython2Code _prepCode;

  public TelteRaPython2()
    : base("IronPython", "teltera.ironpython.python")
  {
    Rhino3DPlatform.ApplyRuntimeReferences(Runtime);
    Runtime.References.Add(typeof(TelteRaPython2).Assembly);
  }

  /// <inheritdoc />
  public override TelteRaPython2Code CreateCode()
  {
    return new TelteRaPython2Code(this);
  }

  /// <summary>
  /// The id joins the Python major and minor versions with Rhino's major version, so Python 2.7
  /// under Rhino 8 gives "py27-rh8". The patch number is ignored.
  /// </summary>
  protected override string CreateRuntimeId(int major, int minor, int patch)
  {
    // we specialize for Rhino here, so we can restrict the settings and allow for
    // Rhino-specific settings.
    return $"py{major}{minor}-rh{global::Rhino.RhinoApp.Version.Major}";
  }

  protected override void InitRuntime(PythonLanuageConfigs configs)
  {
    var asm = typeof(TelteRaPython).Assembly;

    Rhino3DPlatform.ApplyPythonConfigs(configs);

    var sharedPath = Runtime.AddPackage(new("site-rhinopython", asm, "site-rhinopython.zip"));
    // Runs right after site-rhinopython is added, so the overrides land in that folder before the
    // second package is added.
    ApplyRhinoPythonFixes(sharedPath);

    Runtime.AddPackage(new("site-rhinoghpython", asm, "site-rhinoghpython.zip"));
  }

  /// <summary>
  /// File names inside site-rhinopython that are replaced with embedded sources of the same name.
  /// </summary>
  private static readonly string[] s_overrides = new string[]
  {
    "rhinocompat.py",
    "scriptcontext.py"
  };

  private static void ApplyRhinoPythonFixes(string path)
  {
    foreach (var name in s_overrides)
    {
      var file = Path.Combine(path, name);
      // Only files that already exist are overwritten; names not present are skipped and no new
      // file is created.
      if (File.Exists(file))
        File.WriteAllText(file, Registrar.GetEmbeddedSource(name));
    }
  }

  protected override void OnRuntimeReady()
  {
    base.OnRuntimeReady();

    // prepare the first code and run it to setup some modules.
    _prepCode = CreateCode(Registrar.GetEmbeddedSource("mcneelpy2_prep.py"));
    // The python.keepScope option is set to true. The prep code stays referenced in _prepCode
    // after the run.
    _prepCode.Run(new RunContext(null, false, false) { Options = { ["python.keepScope"] = true } });
  }
}
