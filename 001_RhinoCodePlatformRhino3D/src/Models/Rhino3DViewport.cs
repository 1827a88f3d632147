/*
 * Wraps a RhinoViewport for the code platform and exposes its name as the title.
 */
using Rhino.Display;
using Rhino.Runtime.Code.Platform;

namespace RhinoCodePlatform.Rhino3D.Models;

internal class Rhino3DViewport : DocumentViewport
{
  public RhinoViewport Viewport { get; }
  public Rhino3DViewport(RhinoViewport viewport)
  {
    Viewport = viewport;
  }
  public override string Title => Viewport.Name;
}
