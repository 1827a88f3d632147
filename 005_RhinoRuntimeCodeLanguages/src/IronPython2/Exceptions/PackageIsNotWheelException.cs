using Rhino.Runtime.Code.Environments;

namespace Rhino.Runtime.Code.Languages.IronPython2.Exceptions
{
  /// <summary>
  /// Thrown when a package to install is not a wheel file, the only kind an IronPython environment
  /// installs.
  /// </summary>
  public sealed class PackageIsNotWheelException : EnvironException
  {
    public PackageIsNotWheelException(PackageSpec pkgSpec) : base($"Package is not a wheel: {pkgSpec}") { }
  }
}
