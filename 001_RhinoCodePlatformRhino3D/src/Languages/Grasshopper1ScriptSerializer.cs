/*
 * Tags each script with its kind when writing, and uses that tag when reading to pick the matching
 * reader for the nested script entry.
 */
using Rhino.Runtime.Code.Serialization;

namespace RhinoCodePlatform.Rhino3D.Languages
{
  /// <summary>
  /// Serializer providing common methods used for serialization and deserialization
  /// of <see cref="Grasshopper1Script"/> and <see cref="Grasshopper1Script_Contextual"/>.
  /// </summary>
  internal sealed class Grasshopper1ScriptSerializer : DataSerializer<IGrasshopper1Script>
  {
    #region Template
    public override bool TryWrite(IWriter writer, IGrasshopper1Script data)
    {
      switch (data)
      {
        case Grasshopper1Script simple:
          writer.WriteString("type", "script");
          writer.Write("script", simple);
          return true;

        case Grasshopper1Script_Contextual contextual:
          writer.WriteString("type", "contextual");
          writer.Write("script", contextual);
          return true;
      }

      // Any other IGrasshopper1Script implementation is not written, and the method reports false.
      return false;
    }

    public override bool TryRead(IReader reader, out IGrasshopper1Script data)
    {
      data = null;
      if(reader.TryReadString("type", out string type))
      {
        switch(type)
        {
          case "script":
            return Grasshopper1Script.TryReadScript(reader.GetReader("script"), out data);

          case "contextual":
            return Grasshopper1Script_Contextual.TryReadScript(reader.GetReader("script"), out data);
        }
      }

      // A missing or unknown type tag leaves data null and returns false; a known tag returns
      // whatever the chosen reader reports.
      return false;
    }
    #endregion
  }
}
