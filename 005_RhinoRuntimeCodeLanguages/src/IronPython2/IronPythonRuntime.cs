using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;

using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Languages.IronPython2
{
  /// <summary>
  /// The IronPython engine of a language, deployed under "&lt;runtime root&gt;/&lt;runtime id&gt;":
  /// the runtime packages unpacked there and the environments in its "site-envs" folder are on the
  /// engine's search paths.
  /// </summary>
  public sealed class IronPythonRuntime : Runtime
  {
    readonly IIronPython m_language;
    readonly List<string> m_packagePaths = new List<string>();
    ScriptEngine m_engine;

    public IronPythonRuntime(IIronPython language)
    {
      m_language = language;
      RuntimeDirectory = Path.Combine(RhinoCode.Directory, language.RuntimeId);
    }

    public string RuntimeDirectory { get; }

    /// <summary>
    /// True once the runtime has been deployed on this machine.
    /// </summary>
    public bool IsConfigured => Directory.Exists(RuntimeDirectory);

    public IronPythonEnvirons Environs { get; private set; }

    public ScriptEngine ScriptEngine => m_engine;

    public void InitRuntime(IronPythonStartupSteps steps)
    {
      steps.Step("Deploying IronPython runtime", 0.1f);
      RuntimeDirectory.EnsureDirectory();
      Environs = new IronPythonEnvirons(this);

      steps.Step("Creating IronPython engine", 0.5f);
      m_engine = global::IronPython.Hosting.Python.CreateEngine();
      UpdateSearchPaths();
    }

    /// <summary>
    /// Runs the text in a new scope and returns the scope.
    /// </summary>
    public ScriptScope RunScope(string text)
    {
      ScriptScope scope = m_engine.CreateScope();
      m_engine.CreateScriptSourceFromString(text, SourceCodeKind.Statements).Execute(scope);
      return scope;
    }

    /// <summary>
    /// Installs into the shared environment.
    /// </summary>
    public override void AddPackage(PackageSpec pkgSpec)
    {
      Environs.Shared.AddPackage(pkgSpec);
      UpdateSearchPaths();
    }

    /// <summary>
    /// Unpacks the package into its own folder of the runtime directory, replacing an older copy.
    /// </summary>
    public override void AddPackage(RuntimePackage package)
    {
      ExtractResult extract = package.Extract();
      if (extract.Failure)
        throw new EnvironException($"Runtime package {package.Id} can not be extracted");

      string target = GetPackagePath(package);
      if (Directory.Exists(target))
        Directory.Delete(target, true);
      ZipFile.ExtractToDirectory(extract.Value.Path, target);

      m_packagePaths.Add(target);
      UpdateSearchPaths();
    }

    protected override string GetPackagePath(RuntimePackage package) => Path.Combine(RuntimeDirectory, package.Id);

    /// <summary>
    /// Removes the deployment and deploys afresh with a new engine.
    /// </summary>
    public override void Reset()
    {
      if (Directory.Exists(RuntimeDirectory))
        Directory.Delete(RuntimeDirectory, true);
      m_packagePaths.Clear();
      InitRuntime(new IronPythonStartupSteps(m_language));
    }

    void UpdateSearchPaths()
    {
      m_engine?.SetSearchPaths(m_packagePaths.Concat(Environs.Shared.SearchPaths).ToList());
    }
  }
}
