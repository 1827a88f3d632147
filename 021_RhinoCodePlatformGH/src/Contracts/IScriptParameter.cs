using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.GH;

/// <summary> A script component's input or output parameter. </summary>
public interface IScriptParameter
{
  /// <summary> The name the script knows the parameter by. </summary>
  string VariableName { get; }
  /// <summary> The name shown for the parameter. </summary>
  string PrettyName { get; }
  string Description { get; }
  ScriptParamAccess Access { get; set; }
  /// <summary> The converter of the parameter's values. </summary>
  IParamValueConverter Converter { get; }
}
