using System.Reflection;
using Eto.Drawing;

namespace RhinoCodeEditor.Themes;

public sealed partial class SVGIcons
{
    /// <summary>
    /// The icon of an embedded SVG resource at the size given. Where the native renderer is
    /// missing, an existing resource gives a blank (transparent) icon of that size; a missing
    /// resource gives none.
    /// </summary>
    public static bool TryGetIconFromResource(string resourceId, int width, int height, Assembly assembly, out Icon icon)
    {
        icon = FromSVGResource(resourceId, width, height, assembly);
        if (icon is null && s_resvgExists != true && width > 0 && height > 0
              && assembly.GetManifestResourceInfo(resourceId) is not null)
            icon = new Icon(1, new Bitmap(width, height, PixelFormat.Format32bppRgba));

        return icon is not null;
    }
}
