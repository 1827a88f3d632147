/*
 * Rhino3D project settings that add nothing to ProjectSettings; each constructor forwards to the
 * base, including a copy constructor and a parameterless deserialization constructor.
 */
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Serialization;


namespace RhinoCodePlatform.Projects;

// ReSharper disable once CheckNamespace

public class Rhino3DProjectSettings : ProjectSettings
{
  #region Constructor

  [DataConstructor]
  public Rhino3DProjectSettings() { }
  public Rhino3DProjectSettings
  (
    ProjectBuildTarget buildTarget,
    ProjectPublishTarget publishTarget
  )
  : base(buildTarget, publishTarget)
  { }
  public Rhino3DProjectSettings(Rhino3DProjectSettings settings) : base(settings) { }
  #endregion
}
