using System.IO;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Languages.PythonNet;

namespace RhinoCodePlatform.Rhino3D.Languages;

/// <summary>
/// Python Language with focus on Rhino 3D
/// </summary>
sealed class TelteRaPython : CPython<TelteRaPythonCode>
{
  private TelteRaPythonCode _prepCode;

  public TelteRaPython()
    : base("Python", "teltera.pythonnet.python")
  {
    Rhino3DPlatform.ApplyRuntimeReferences(Runtime);
    Runtime.References.Add(typeof(TelteRaPython).Assembly);
  }

  /// <inheritdoc />
  public override TelteRaPythonCode CreateCode()
  {
    return new TelteRaPythonCode(this);
  }

  /// <summary>
  /// For example, Python 3.9 under host major version 8 gives "py39-rh8".
  /// </summary>
  protected override string CreateRuntimeId(int major, int minor, int patch)
  {
    // we specialize for Rhino here, so we can restrict the settings and allow for
    // Rhino-specific settings.
    return $"py{major}{minor}-rh{global::Rhino.RhinoApp.Version.Major}";
  }

  protected override void InitRuntime(PythonLanuageConfigs configs)
  {
    // The packages are read from this assembly; the Python 2 language uses the same assembly.
    var asm = typeof(TelteRaPython).Assembly;

    Rhino3DPlatform.ApplyPythonConfigs(configs);

    var sharedPath = Runtime.AddPackage(new("site-rhinopython", asm, "site-rhinopython.zip"));
    ApplyRhinoPythonFixes(sharedPath);

    Runtime.AddPackage(new("site-rhinoghpython", asm, "site-rhinoghpython.zip"));
  }

  /// <summary>
  /// Unlike Python 2, only scriptcontext.py is replaced here.
  /// </summary>
  private static readonly string[] s_overrides = new string[]
  {
    "scriptcontext.py"
  };

  private static void ApplyRhinoPythonFixes(string path)
  {
    foreach (var name in s_overrides)
    {
      var file = Path.Combine(path, name);
      if (File.Exists(file))
        File.WriteAllText(file, Registrar.GetEmbeddedSource(name));
    }
  }

  protected override void OnRuntimeReady()
  {
    base.OnRuntimeReady();

    // prepare the first code and run it to setup some modules.
    _prepCode = CreateCode(Registrar.GetEmbeddedSource("mcneelpy3_prep.py"));
    // The keepScope option keeps the modules set up by the prep script for scripts that run later.
    _prepCode.Run(new RunContext(null, false, false) { Options = { ["python.keepScope"] = true } });
  }
}
