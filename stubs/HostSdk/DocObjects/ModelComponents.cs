// Stands in for the host SDK's named model components (layers, styles, linetypes, hatch patterns, materials, views): each is a name.
namespace Rhino.DocObjects
{
  public abstract class ModelComponent
  {
    public string Name { get; set; }
  }

  public class Layer : ModelComponent
  {
    public System.Drawing.Color Color { get; set; } = System.Drawing.Color.Black;
  }

  public class DimensionStyle : ModelComponent { }

  public class Linetype : ModelComponent { }

  public class HatchPattern : ModelComponent { }

  public class Material : ModelComponent { }

  public class ViewInfo
  {
    public string Name { get; set; }
  }
}
