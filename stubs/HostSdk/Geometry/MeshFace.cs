// Stands in for the host SDK's Rhino.Geometry.MeshFace: a triangle (C repeated as D) or a quad of vertex indices.
namespace Rhino.Geometry
{
  public struct MeshFace
  {
    public MeshFace(int a, int b, int c)
      : this(a, b, c, c)
    {
    }

    public MeshFace(int a, int b, int c, int d)
    {
      A = a;
      B = b;
      C = c;
      D = d;
    }

    public int A;
    public int B;
    public int C;
    public int D;

    public bool IsTriangle { get { return C == D; } }
    public bool IsQuad { get { return C != D; } }

    public int this[int index]
    {
      get
      {
        switch (index)
        {
          case 0: return A;
          case 1: return B;
          case 2: return C;
          case 3: return D;
        }
        throw new System.IndexOutOfRangeException();
      }
    }
  }
}
