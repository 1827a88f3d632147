using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Rhino3D.GH;

/// <summary>
/// Represents a collection of scripting params.
/// </summary>
public sealed class ScriptParamSet : ParamSet<ScriptParam>
{
  /// <inheritdoc/>
  public ScriptParamSet() { }

  /// <inheritdoc cref="ParamSet{TParam}.ParamSet(IEnumerable{TParam})"/>
  public ScriptParamSet(IEnumerable<ScriptParam> parameter) : base(parameter)
  { }

  /// <summary>
  /// Adds a new <see cref="ScriptParam"/> to this set.
  /// </summary>
  /// <param name="param">The <see cref="ScriptParam"/> to add.</param>
  public void Add(ScriptParam param)
  {
    // Appends without a duplicate check, so parameters with the same name can both be stored.
    m_params.Add(param);
  }
}
