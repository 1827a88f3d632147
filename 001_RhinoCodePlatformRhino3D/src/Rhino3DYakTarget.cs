using Rhino.Runtime.Code.Platform;

namespace RhinoCodePlatform.Rhino3D
{
  /// <summary>
  /// Contains information that points to a specific Yak Server.
  /// </summary>
  public class Rhino3DYakTarget : ProjectPublishTargetUri
  {
    /// <summary>
    /// The display name and the server URI together identify this publish target.
    /// </summary>
    public Rhino3DYakTarget() : base("TelteRa Yak Server", new System.Uri("https://yak.rhino3d.com"))
    {
    }
  }
}
