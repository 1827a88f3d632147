using Rhino;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.Geometry.Collections;

namespace ShrinkWrap
{
  ///<summary>
  /// <para>Every RhinoCommon .rhp assembly must have one and only one PlugIn-derived
  /// class. DO NOT create instances of this class yourself. It is the
  /// responsibility of Rhino to create an instance of this class.</para>
  ///</summary>
  public class ShrinkWrapPlugin : Rhino.PlugIns.PlugIn
  {
    /// <summary>
    /// Rhino constructs the single instance, so this is the only place Instance is set; static code
    /// such as Volume.CreateFromMesh(Mesh) reads settings through it.
    /// </summary>
    public ShrinkWrapPlugin()
    {
      Instance = this;
    }

    ///<summary>Gets the only instance of the ShrinkWrapPlugin plug-in.</summary>
    public static ShrinkWrapPlugin Instance { get; private set; }

    /// <summary>
    /// The plug-in is loaded only when something first asks for it, not at application start.
    /// </summary>
    public override PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;

    protected override Rhino.PlugIns.LoadReturnCode OnLoad(ref string errorMessage)
    {
      // Additional plugin startup logic goes here and should
      // return success or failure. You can, of course, leave
      // this method unmodified.
      return base.OnLoad(ref errorMessage);
    }

    public override object GetPlugInObject()
    {
        // Each call returns a new service object, so the wrap translation stored in one is never
        // shared with another.
        return new ShrinkWrapForRhinoCommon();
    }
  }
}
