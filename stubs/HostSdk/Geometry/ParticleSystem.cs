// Stands in for the host SDK's Rhino.Geometry.ParticleSystem: a set of particles (callers only test a value's type against it).
namespace Rhino.Geometry
{
  public class ParticleSystem
  {
  }
}
