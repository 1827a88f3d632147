// Stands in for the host SDK's Rhino.UnitSystem enum (no caller names a value yet).
namespace Rhino
{
  public enum UnitSystem
  {
  }
}
