using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Languages.IronPython2
{
  /// <summary>
  /// A package installed in an IronPython environment, known by its "name-version.dist-info"
  /// folder.
  /// </summary>
  public sealed class IronPythonPackage : IPackage
  {
    public string Id { get; }

    public string Version { get; }

    public IronPythonPackage(string id, string version)
    {
      Id = id;
      Version = version;
    }

    public override string ToString() => $"{Id}=={Version}";
  }

  /// <summary>
  /// Reads the packages a script asks for from its "# r: a, b==1.0" or "# requirements: a, b" lines.
  /// </summary>
  public static class IronPythonPackageSpecifierByText
  {
    static readonly Regex s_requirements = new Regex(@"^\s*#\s*(r|requirements)\s*:\s*(?<specs>.+)$", RegexOptions.IgnoreCase);

    public static IEnumerable<PackageSpec> QueryPackageSpecs(string text)
    {
      return text.ToLinesLazy(false)
        .Select(line => s_requirements.Match(line))
        .Where(match => match.Success)
        .SelectMany(match => match.Groups["specs"].Value.Split(','))
        .Select(spec => spec.Trim())
        .Where(spec => spec.Length > 0)
        .Select(spec => new PackageSpec(spec))
        .ToArray();
    }
  }
}
