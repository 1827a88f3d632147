// Stands in for the scripting runtime's display values: light or dark appearance and a font by name and size.
namespace Rhino.Runtime.Code.Display
{
  public enum Appearance
  {
    Light,
    Dark,
  }

  public readonly struct Font
  {
    public string Family { get; }
    public float Size { get; }
    public string Style { get; }
    public bool IsStyled => !string.IsNullOrEmpty(Style);

    public Font(string family, float size)
    {
      Family = family;
      Size = size;
    }

    public override string ToString() => $"{Family} {Size}";
  }
}
