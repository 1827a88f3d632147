namespace RhinoCodePlatform.GH.Constraints;

/// <summary> A constraint a contextual script parameter stores with it (see <see cref="ScriptParamCTX{TConstraint}"/>). </summary>
public interface IConstraint
{
}
