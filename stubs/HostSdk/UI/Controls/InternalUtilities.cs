// Stands in for the host SDK's preview helpers of the content UI: previews and in-use markers come from the native renderer and document, which are not here.
using System.Collections.Generic;
using System.Drawing;
using Rhino.Display;
using Rhino.Render;

namespace Rhino.UI.Controls
{
  public static class InternalUtilities
  {
    /// <summary>Asks the renderer for the content's preview: rValue 1 when a preview is under way; no renderer here, so 0.</summary>
    public static Bitmap GenerateRendercontentPreview(LinearWorkflow lw, RenderContent c, int width, int height, bool bSuppressLocalMapping, PreviewJobSignature pjs, PreviewAppearance pa, ref uint rValue)
    {
      rValue = 0;
      return null;
    }

    /// <summary>Draws a quick preview with the scene server: rValue 1 when one was drawn; no renderer here, so 0.</summary>
    public static Bitmap GenerateQuickContentPreview(RenderContent c, int width, int height, PreviewSceneServer ss, bool bSuppressLocalMapping, int reason, ref uint rValue)
    {
      rValue = 0;
      return null;
    }

    /// <summary>Whether objects of the document use the content, and the four marker colours; the stand-in document has no objects using contents.</summary>
    public static void GetInUseMarkerState(RenderContent c, ref List<Color4f> colors, ref bool bInUse)
    {
      bInUse = false;
      colors = new List<Color4f> { new Color4f(), new Color4f(), new Color4f(), new Color4f() };
    }
  }
}
