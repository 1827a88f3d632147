/*
 * Keeps the set of IronPython environments stored under the runtime's site-envs folder. It loads
 * every existing subfolder at construction and makes sure a "default" environment exists as
 * Shared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Languages.IronPython2
{
  public class IronPythonEnvirons : Environs<IronPythonEnviron, IPackage>
  {
    readonly IronPythonRuntime _runtime;

    public override string Id { get; } = "Python (Wheels)";

    public override IronPythonEnviron Shared { get; }

    readonly HashSet<IronPythonEnviron> _envs = new HashSet<IronPythonEnviron>();

    public string Location { get; }

    public IronPythonEnvirons(IronPythonRuntime runtime)
    {
      _runtime = runtime;
      Location = Path.Combine(_runtime.RuntimeDirectory, "site-envs");
      Location.EnsureDirectory();

      string[] dirs = Directory.GetDirectories(Location);
      // Each folder's id is its name without the last '-' part, so "default-ab12" becomes
      // "default". If several folders give "default", the last one read becomes Shared.
      foreach (string dir in dirs)
      {
        IronPythonEnviron env = new IronPythonEnviron(dir);
        if (env.Id == "default") Shared = env;
        _envs.Add(env);
      }

      if (Shared is null)
      {
        // A new default environment gets a folder in Location named "default-" followed by a
        // unique id.
        Shared = new IronPythonEnviron("default", this);
        _envs.Add(Shared);
      }
    }

    public override IEnumerable<IronPythonEnviron> QueryEnvirons() => _envs.ToList();

    public override IronPythonEnviron OfIdentity(string environId) => _envs.FirstOrDefault(e => e.Id == environId);

    public override IronPythonEnviron CreateEnviron(string id)
    {
      // The duplicate check ignores case, while OfIdentity compares ids exactly.
      if (_envs.Any(e => e.Id.Equals(id, StringComparison.OrdinalIgnoreCase))) throw new Exception($"Environment \"{id}\" already exists");

      IronPythonEnviron env = new IronPythonEnviron(id, this);
      _envs.Add(env);
      return env;
    }

    public override IronPythonEnviron CreateEnviron(string id, string location)
    {
      if (_envs.Any(e => e.Id.Equals(id, StringComparison.OrdinalIgnoreCase))) throw new Exception($"Environment with name \"{id}\" already exists");

      IronPythonEnviron env = new IronPythonEnviron(id, location);
      _envs.Add(env);
      return env;
    }

    public override bool DeleteEnviron(IronPythonEnviron environ)
    {
      try
      {
        // The folder is deleted before the set is updated. First throws when the environ is not in
        // the set, and the catch logs that before returning false.
        if (Directory.Exists(environ.Location)) Directory.Delete(environ.Location, true);
        IronPythonEnviron found = _envs.First(e => e.Equals(environ));
        if (found is not null)
        {
          return _envs.Remove(found);
        }
      }
      catch (Exception e)
      {
        RhinoCode.Logger.Error($"Error deleting environ {environ} | {e.Message}");
      }

      return false;
    }

    public override IEnumerable<PackageSpec> QueryPackageSpecs(string text) => IronPythonPackageSpecifierByText.QueryPackageSpecs(text);
  }
}
