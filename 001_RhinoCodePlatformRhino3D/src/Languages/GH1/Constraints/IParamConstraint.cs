using Grasshopper.Kernel.Data;

using RhinoCodePlatform.GH.Constraints;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1.Constraints;

/// <summary>
/// A rule a contextual script parameter applies to the values it receives.
/// </summary>
public interface IParamConstraint : IConstraint
{
  bool Satisfies(object goo);

  /// <summary>
  /// Turns an incoming value into the parameter's data; false when the value breaks the rule.
  /// </summary>
  bool TryCreateData(object data, out IGH_Structure tree);
}
