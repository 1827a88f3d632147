// Stands in for the node editor's Grasshopper.Kernel.Types.Complex: a complex number value.
namespace Grasshopper.Kernel.Types
{
  public struct Complex
  {
    public Complex(double real, double imaginary)
    {
      Real = real;
      Imaginary = imaginary;
    }

    public double Real { get; }
    public double Imaginary { get; }

    public override string ToString() => Imaginary < 0 ? $"{Real}-{-Imaginary}i" : $"{Real}+{Imaginary}i";
  }
}
