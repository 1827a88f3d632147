/*
 * Wraps a single script parameter, input or output, as Grasshopper goo. It is valid whenever a
 * parameter is present. ToString shows the parameter's name and the full name of its value type.
 * There is no custom cast, proxy or serialization.
 */
using System;

using Grasshopper.Kernel.Types;

using RhinoCodePlatform.GH;

using GH_IO.Serialization;
using ScriptParam = RhinoCodePlatform.GH.ScriptParam;


namespace RhinoCodePluginGH.Types
{
  public sealed class ScriptParameterType : GH_Goo<ScriptParam>
  {
    public override string TypeName
      => "ScriptParam";

    public override string TypeDescription
      => "Grasshopper script parameter (input or output)";

    public override bool IsValid
      => Value is not null;

    public ScriptParameterType()
    { }

    public ScriptParameterType(ScriptParam scriptParam)
    {
      Value = scriptParam;
    }

    public override IGH_Goo Duplicate()
    {
      return new ScriptParameterType(Value);
    }

    public override string ToString()
    {
      return IsValid ? $"{TypeName} ({Value.Name}: {Value.ValueType.FullName})" : $"Invalid {TypeName}";
    }
  }
}
