/*
 * Reads and writes IGrasshopper1Script data. Writing goes through the base archive serializer.
 * Reading picks a type from the "type" string: "script" goes to Grasshopper1Script and
 * "contextual" goes to Grasshopper1ScriptCTX. Both read from the nested "script" reader.
 */
using GH_IO.Serialization;

using Rhino.Runtime.Code.Serialization;

using RhinoCodePlatform.GH1;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1;

internal sealed class Grasshopper1ScriptSerializer : ScriptArchiveSerializer, IDataSerializer<IGrasshopper1Script>
{
  #region ISerializer<IGrasshopper1Script> Implementation

  public bool TryWrite(IWriter writer, IGrasshopper1Script data)
  {
    return base.TryWrite(writer, data);
  }

  /// <summary>
  /// A missing or unrecognized type returns false and leaves data null.
  /// </summary>
  public bool TryRead(IReader reader, out IGrasshopper1Script data)
  {
    data = null;

    const string SCRIPT = "script";
    const string TYPE = "type";
    const string CONTEXTUAL = "contextual";
    if (reader.TryReadString(TYPE, out var type))
    {
      switch (type)
      {
        case SCRIPT: return Grasshopper1Script.TryReadScript(reader.GetReader(SCRIPT), out data);
        case CONTEXTUAL: return Grasshopper1ScriptCTX.TryReadScript(reader.GetReader(SCRIPT), out data);
      }
    }

    return false;
  }

  #endregion
}
