using Rhino.Render;
using Rhino.UI.Controls.Thumbnaillist;

namespace RhinoWindows.Controls
{
  //This exists to allow me to call the protected Rhino.UI.Controls.ThumbnailList methods
  //from my HostedEtoThumbnailList class
  class EtoThumbnailListEx : ThumbnailList
  {
    /// <summary>
    /// The kind is passed straight through to ThumbnailList.
    /// </summary>
    public EtoThumbnailListEx(RenderContentKind kind) : base(kind)
    {
    }
  }
}
