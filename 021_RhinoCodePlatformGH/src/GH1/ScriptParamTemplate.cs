using System.Collections.Generic;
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

  /// <summary> The script variables among a component's indexed parameter chunks: the ones that keep a script access. </summary>
  public static ScriptParam[] GetParams(GH_IReader component, string chunkName)
  {
    var parameters = new List<ScriptParam>();
    int access = 0;
    for (int i = 0; component.FindChunk(chunkName, i) is { } chunk; i++)
      if (chunk.TryGetInt32("ScriptParamAccess", ref access))
        parameters.Add(new ScriptParam(chunk.GetString("NickName"), typeof(object), chunk.GetString("Name"), chunk.GetString("ToolTip"), ScriptParamAccess.Item + access));
    return parameters.ToArray();
  }
}
