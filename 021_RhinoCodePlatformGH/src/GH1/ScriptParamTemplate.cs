using GH_IO.Serialization;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.GH1;

/// <summary> Archive form of a version 1 script parameter. </summary>
public static class ScriptParamTemplate
{
  /// <summary> Writes what names a parameter's converter beside its id, so a document keeps the hint it was saved with. </summary>
  public static void SetConverterData(GH_IWriter writer, IParamValueConverter converter)
  {
    writer.SetString("TypeHintName", converter.Id.Name);
    writer.SetString("TypeHintCategory", converter.Id.Category);
  }
}
