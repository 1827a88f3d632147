// Stands in for the host SDK's Rhino.UI.DrawingUtilities: images read from an assembly's embedded resources.
using System.Drawing;
using System.Reflection;

namespace Rhino.UI
{
  public static class DrawingUtilities
  {
    /// <summary>
    /// The embedded icon or image scaled down to size by size pixels (an icon's closest image at
    /// that size); null when the resource is not there.
    /// </summary>
    public static Bitmap LoadBitmapWithScaleDown(string iconName, int sideLength, Assembly assembly)
    {
      using (var stream = assembly.GetManifestResourceStream(iconName))
      {
        if (stream == null)
          return null;
        if (iconName.EndsWith(".ico", System.StringComparison.OrdinalIgnoreCase))
        {
          using (var icon = new Icon(stream, sideLength, sideLength))
            return new Bitmap(icon.ToBitmap(), sideLength, sideLength);
        }
        using (var image = Image.FromStream(stream))
          return new Bitmap(image, sideLength, sideLength);
      }
    }

    /// <summary>The embedded image of the calling assembly; null when it is not there.</summary>
    public static Image ImageFromResource(string resourceName)
    {
      return ImageFromResource(resourceName, Assembly.GetCallingAssembly());
    }

    public static Image ImageFromResource(string resourceName, Assembly assembly)
    {
      var stream = assembly.GetManifestResourceStream(resourceName);
      return stream == null ? null : Image.FromStream(stream);
    }
  }
}
