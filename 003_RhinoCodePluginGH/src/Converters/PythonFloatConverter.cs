/*
 * Offers the double hint again under the name float. Its Guid is fixed here instead of taken from
 * the base hint, and both interfaces report that same Id and name.
 */
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;
using Rhino.Runtime.Code.Execution;
using System;

namespace RhinoCodePluginGH.Converters
{
  public class PythonFloatConverter : GH_DoubleHint_CS, IParamValueConverter, IGH_TypeHint
  {
    string IParamValueConverter.Category => "Rhino";
    string IParamValueConverter.Name => "float";
    string IParamValueConverter.Description => string.Empty;
    /// <summary>
    /// This Guid also backs IGH_TypeHint.HintID below, re-implemented in place of the one the base
    /// hint supplies.
    /// </summary>
    public Guid Id { get; } = new Guid("9d51e32e-c038-4352-9554-f4137ca91b9a");
    public Type TargetType { get; } = typeof(double);
    Guid IGH_TypeHint.HintID => Id;
    string IGH_TypeHint.TypeName => "float";
  }
}
