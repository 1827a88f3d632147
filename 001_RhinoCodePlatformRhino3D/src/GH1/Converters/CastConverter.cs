/*
 * Converts values to one fixed target type by unwrapping Grasshopper goo into its script value and
 * then handing it to the base cast. The converter can also save and restore its target type
 * through GH_IO. Write stores the type's full name, plus the assembly name for non-primitive
 * types. Read resolves primitive types by name alone; for other types it loads the named assembly
 * before looking the type up.
 */
using System;
using System.Reflection;
using Grasshopper.Kernel.Types;
using GH_IO;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters
{
  public sealed class CastConverter : ParamValueCastConverter, GH_ISerializable
  {
    public static ParamConverterIdentity Identity { get; } = new ParamConverterIdentity(new Guid("AFC03D93-D5A7-40F0-B738-00778E112D50"), "Cast", "teltera.gh1.rhino");

    public CastConverter()
      : this(ParamType.Any) { }

    public CastConverter(ParamType valueType)
      : base(Identity, valueType)
    {
      Category = "Cast";
      Description = "Casts source data to " + valueType.FullName;
    }

    public override bool Cast(ConvertDirection direction, object data, out object target)
    {
      // Outgoing null skips the base cast: it is passed through as null and reported as a success.
      if (data is null && ConvertDirection.Outgoing == direction)
      {
        target = data;
        return true;
      }
      // Goo is replaced by its ScriptVariable so that the base cast sees the underlying value, not
      // the wrapper.
      if (data is IGH_Goo goo)
        data = goo.ScriptVariable();
      return base.Cast(direction, data, out target);
    }

    public override string ToString() => "Direct Cast To " + $"\"{TargetType.FullName}\"";
    
    public bool Write(GH_IWriter writer)
    {
      // store type name
      writer.SetString("FullName", TargetType.FullName);
      // Read resolves primitive types from the name alone, so only other types need the assembly
      // name stored.
      if (!TargetType.IsPrimitive)
        writer.SetString("Assembly", TargetType.Type.Assembly.GetName().Name);

      return true;
    }

    public bool Read(GH_IReader reader)
    {
      // get type name
      string typeName = String.Empty;
      // The lowercase keys "name" and "assembly" are tried first. Read then falls back to
      // "FullName" and "Assembly", the keys that Write sets.
      if (!reader.TryGetString("name", ref typeName))
        typeName = reader.GetString("FullName");
      if (ParamType.TryGetPrimitiveType(typeName, out ParamType targetType))
        TargetType = targetType;
      else
      {
        string assemblyName = String.Empty;
        if (!reader.TryGetString("assembly", ref assemblyName))
          assemblyName = reader.GetString("Assembly");
        // The named assembly is loaded before the type lookup. If the lookup fails, TargetType
        // keeps its current value and Read still returns true.
        Assembly.Load(new AssemblyName(assemblyName));
        if (ParamType.TryGetType(Array.Empty<string>(), typeName, out targetType))
          TargetType = targetType;
      }
      return true;
    }
  }
}
