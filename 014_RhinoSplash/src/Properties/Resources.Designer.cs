namespace RhinoSplash.Properties
{
  /// <summary>
  /// The splash's images, read from its embedded resources.
  /// </summary>
  internal class Resources
  {
    static System.Resources.ResourceManager resourceMan;

    internal static System.Resources.ResourceManager ResourceManager
    {
      get
      {
        if (resourceMan == null)
          resourceMan = new System.Resources.ResourceManager("RhinoSplash.Properties.Resources", typeof(Resources).Assembly);
        return resourceMan;
      }
    }

    internal static System.Drawing.Bitmap RhinoLogo => (System.Drawing.Bitmap)ResourceManager.GetObject("RhinoLogo");

    internal static System.Drawing.Bitmap Rhino_Title_Block => (System.Drawing.Bitmap)ResourceManager.GetObject("Rhino_Title_Block");
  }
}
