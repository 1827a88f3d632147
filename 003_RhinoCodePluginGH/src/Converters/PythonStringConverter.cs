/*
 * Exposes Grasshopper's C# string type hint to Python scripts as "str", registering one object as
 * both a parameter value converter and a type hint, while value handling comes from the
 * GH_StringHint_CS base.
 */
using System;

using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;

using Rhino.Runtime.Code.Execution;

namespace RhinoCodePluginGH.Converters
{
  /// <summary>
  /// Converter to support <see cref="IGH_TypeHint" /> type hint for strings in Python.
  /// </summary>
  /// <seealso cref="Rhino.Runtime.Code.Execution.IParamValueConverter" />
  public class PythonStringConverter :
    GH_StringHint_CS,
    IParamValueConverter,
    IGH_TypeHint
  {
    public Guid Id { get; } = new Guid("3aceb454-6dbd-4c5b-9b6b-e71f8c1cdf88");
    public Type TargetType { get; } = typeof(string);

    #region IParamValueConverter Members
    /// <summary>
    /// Explicit implementations keep these labels reachable only through the interface.
    /// </summary>
    string IParamValueConverter.Category => "Rhino";
    string IParamValueConverter.Name => "str";
    string IParamValueConverter.Description => string.Empty;
    #endregion
    #region IGH_TypeHint Members
    /// <summary>
    /// Reuses Id, so the converter and the type hint share one identifier.
    /// </summary>
    Guid IGH_TypeHint.HintID => Id;
    string IGH_TypeHint.TypeName => "str";
    #endregion
  }
}
