// Pending src/Rhino3DPlatform.cs (issue "The scripting platform in the host"): the one member part 015 calls until then. Delete this file when src/Rhino3DPlatform.cs is built.
namespace RhinoCodePlatform.Rhino3D
{
  public class Rhino3DPlatform
  {
    public static Rhino3DPlatform Instance { get; private set; }

    /// <summary>Creates the single platform; later calls find it made.</summary>
    public static bool Create()
    {
      if (Instance == null)
        Instance = new Rhino3DPlatform();
      return true;
    }
  }
}
