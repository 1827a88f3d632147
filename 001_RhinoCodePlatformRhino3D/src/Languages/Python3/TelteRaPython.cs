/*
 * Hosts Python 3 for Rhino by specializing the CPython language around TelteRaPythonCode. The
 * constructor prepares the Python host. Runtime setup adds completion modules, culture and two
 * embedded site packages, and patches listed files in the first package with embedded copies. When
 * the runtime is ready, it sets search paths and runs an embedded preparation script with the
 * keep-scope option set.
 */
using System;
using System.IO;
using System.Reflection;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Languages.PythonNet;

namespace RhinoCodePlatform.Rhino3D.Languages.Python3
{
  sealed class TelteRaPython : CPython<TelteRaPythonCode>
  {
    TelteRaPythonCode _prepCode;

    public TelteRaPython(LanguageIdentity identity)
      : base(identity.Name, identity.Taxon.Id)
    {
      RuntimeSupport.PreparePythonHost();
    }

    public override TelteRaPythonCode CreateCode()
    {
      return new TelteRaPythonCode(this);
    }

    protected override string CreateRuntimeId(int major, int minor, int patch)
    {
      // Combines Python's major and minor version with Rhino's major version and drops the patch
      // number. For example, Python 3.9.10 under Rhino 8 gives "py39-rh8".
      return $"py{major}{minor}-rh{Rhino.RhinoApp.Version.Major}";
    }

    #region runtime

    protected override void InitRuntime(PythonLanuageConfigs configs)
    {
      var asm = typeof(TelteRaPython).Assembly;
      var tar = TargetArchitecture.NONE;

      RuntimeSupport.ApplyPythonConfigs(Id, configs);
      RuntimeSupport.ApplyCulture(this);
      // The value AddPackage returns is passed on as the package path that ApplyRhinoPythonFixes
      // patches; the second package is added without patching.
      ApplyRhinoPythonFixes(Runtime.AddPackage(new RuntimePackage("site-rhinopython", asm, "site-rhinopython.zip", tar)));
      Runtime.AddPackage(new RuntimePackage("site-rhinoghpython", asm, "site-rhinoghpython.zip", tar));
    }

    protected override void OnRuntimeReady()
    {
      base.OnRuntimeReady();
      RuntimeSupport.ApplySearchPaths(this);

      // The preparation code is kept in a field, so it stays referenced for the language's
      // lifetime.
      _prepCode = CreateCode(ResourceSupport.GetEmbeddedSource("mcneelpy3_prep.py"));
      _prepCode.ResetEscapeOnBegin = false;
      _prepCode.Run(new RunContext(false, false) { Options = { [RuntimeSupport.PYTHON_KEEP_SCOPE_FLAG] = true } });
    }

    static readonly string[] s_overrides = new string[] {
      "scriptcontext.py"
    };

    /// <summary>
    /// Overwrites the listed files in the given package path
    /// with their embedded versions.
    /// </summary>
    static void ApplyRhinoPythonFixes(string path)
    {
      // Only files that already exist in the package are rewritten. A failed write is logged, and
      // the loop moves on to the next file instead of stopping runtime setup.
      foreach (string source in s_overrides)
      {
        string sitePath = Path.Combine(path, source);
        if (File.Exists(sitePath))
        {
          try
          {
            File.WriteAllText(sitePath, ResourceSupport.GetEmbeddedSource(source));
          }
          catch (Exception e)
          {
            RhinoCode.Logger.Error($"Error patching {source} | {e}");
          }
        }
      }
    }

    #endregion
  }
}
