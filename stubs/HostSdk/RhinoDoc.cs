// Stands in for the host SDK's document: the host keeps one document open, the active one.
namespace Rhino
{
  public partial class RhinoDoc
  {
    RhinoDoc()
    {
      Objects = new DocObjects.Tables.ObjectTable(this);
    }

    /// <summary>The document's objects.</summary>
    public DocObjects.Tables.ObjectTable Objects { get; }

    /// <summary>The document's layers.</summary>
    public DocObjects.Tables.LayerTable Layers { get; } = new DocObjects.Tables.LayerTable();

    /// <summary>The model's absolute tolerance in model units.</summary>
    public double ModelAbsoluteTolerance { get; set; } = 0.001;

    /// <summary>The document commands run on.</summary>
    public static RhinoDoc ActiveDoc { get; } = new RhinoDoc();

    /// <summary>The open document with the serial number, else null.</summary>
    public static RhinoDoc FromRuntimeSerialNumber(uint serialNumber)
    {
      return ActiveDoc.RuntimeSerialNumber == serialNumber ? ActiveDoc : null;
    }

    /// <summary>The document's views.</summary>
    public Display.ViewTable Views { get; } = new Display.ViewTable();

    /// <summary>The number the native core knows the document by (the host's one document is the first).</summary>
    public uint RuntimeSerialNumber { get; } = 1;
  }
}
