/*
 * Writes and resolves the concrete type of Rhino3D project code during serialization. Writing
 * claims any Rhino3DProjectCode but tags only component sources with type "components". Reading
 * always reports success: it maps that tag to Rhino3DComponentSource, and anything untagged or
 * with another tag to Rhino3DCommand.
 */
using System;
using Rhino.Runtime.Code.Serialization;
using RhinoCodePlatform.GH;

namespace RhinoCodePlatform.Projects
{
    public sealed class Rhino3DCodeConverter : DataTypeSerializer
    {
        public override bool TryWriteType(IWriter writer, Type dataType)
        {
            if (typeof(Rhino3DProjectCode).IsAssignableFrom(dataType))
            {
                if (typeof(Rhino3DComponentSource).IsAssignableFrom(dataType))
                {
                    writer.WriteString("type", "components");
                }
                return true;
            }
            return false;
        }

        public override bool TryReadType(IReader reader, out Type dataType)
        {
            dataType = typeof(Rhino3DCommand);
            if (reader.TryReadString("type", out var type))
            {
                if (type == "components")
                    dataType = typeof(Rhino3DComponentSource);
            }
            return true;
        }
    }
}
