// Stands in for the host SDK's Rhino.Geometry.Brep box constructors: a brep from a box (the stand-in brep holds no faces, like every brep here).
namespace Rhino.Geometry
{
  public partial class Brep
  {
    public static Brep CreateFromBox(Box box) => new Brep();

    public static Brep CreateFromBox(BoundingBox box) => CreateFromBox(new Box(box));
  }
}
