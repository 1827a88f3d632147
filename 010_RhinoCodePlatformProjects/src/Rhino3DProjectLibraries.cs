using RhinoCodePlatform.GH1;
using RhinoCodePlatform.GH1.IO;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using System.Linq;

namespace RhinoCodePlatform.Projects;

// ReSharper disable once CheckNamespace

/// <summary>
/// Represents a Rhino3D specific type of <see cref="ProjectLibraries"/>.
/// </summary>
public class Rhino3DProjectLibraries : Rhino3DProjectProxyLibraries
{
  /// <summary>
  /// Writes the unwrapped libraries instead of proxies, unlike the base class; nothing is written
  /// when empty.
  /// </summary>
  public override void Write(IWriter writer)
  {
    if (m_libraries.Any())
    {
      writer.WriteArray(m_libraries.Select(CoerceLibrary));
    }
  }
}
