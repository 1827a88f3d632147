/*
 * Wraps stored Grasshopper 1 definition data and records whether it is binary or XML. The
 * constructor is private, so instances come only from the two factories.
 */
using Rhino.Runtime.Code.Storage;

namespace RhinoCodePlatform.Rhino3D.Languages
{
  public class Grasshopper1Data : StorageCharData
  {
    public bool IsBinary { get; private set; }

    Grasshopper1Data(StorageData data) : base(data)
    {
    }

    public static Grasshopper1Data FromBinary(StorageData data)
    {
      return new Grasshopper1Data(data) { IsBinary = true };
    }

    public static Grasshopper1Data FromXML(StorageData data)
    {
      return new Grasshopper1Data(data) { IsBinary = false };
    }
  }
}
