using System;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Serialization;

namespace RhinoCodePlatform.Rhino3D.Projects
{
  public class Rhino3DProjectSettings : ProjectSettings
  {
    /// <summary>
    /// Gets or sets the minimum Rhino version required for this project.
    /// Anything less than 6.0 will be ignored.
    /// </summary>
    public Version MinimumRhinoVersion
    {
      get => _minimumRhinoVersion;
      set
      {
        // Versions below 6 are silently dropped, leaving the previous value in place.
        if (value.Major >= 6)
          _minimumRhinoVersion = value;
      }
    }

    /// <summary>
    /// Projects with no stored version default to 7.0.
    /// </summary>
    private Version _minimumRhinoVersion = new Version(7, 0);

    public override void Read(IReader reader)
    {
      base.Read(reader);
      // A missing key keeps the default, and a stored version below 6 is ignored by the setter.
      if (reader.TryReadVersion("minRhinoVersion", out var version))
        MinimumRhinoVersion = version;
    }

    public override void Write(IWriter writer)
    {
      base.Write(writer);
      writer.WriteVersion("minRhinoVersion", MinimumRhinoVersion);
    }
  }
}
