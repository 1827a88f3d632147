using System;

using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePluginGH.Converters
{
  public class PassThruConverter : GH_NullHint, IParamValueConverter, IGH_TypeHint
  {
    /// <summary>
    /// Unique ID (can NOT change)
    /// </summary>
    public Guid Id => HintID;

    /// <summary>
    /// The Target Type for conversion, must be set.
    /// </summary>
    public Type TargetType { get; } = typeof(object);

    string IGH_TypeHint.TypeName => "No Type Hint";

    string IParamValueConverter.Category => "Rhino";

    string IParamValueConverter.Name => TypeName;

    string IParamValueConverter.Description => string.Empty;
  }
}
