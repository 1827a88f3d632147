using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodePlatform.Rhino3D.GH;

/// <summary>
/// Represents a strongly typed parameter specification, where its input and
/// output are annotated to be used in a <see cref="ScriptParam"/> that is
/// accessible at runtime.
/// </summary>
public class ScriptParamSpec : ParamSpec
{
  /// <summary>
  /// Gets the pretty name of the parameter specification. 
  /// </summary>
  public string PrettyName { get; }

  /// <summary>
  /// Gets the description of the parameter specification.
  /// </summary>
  public string Description { get; }

  /// <summary>
  /// Gets the access of the parameter specification.
  /// </summary>
  public ScriptParamAccess? Access { get; }

  /// <summary>
  /// Gets a value indicating whether this specification specifies a pretty
  /// verbose name.
  /// </summary>
  public bool HasPrettyName { get; }

  /// <summary>
  /// Gets a value indicating whether this specification specifies a
  /// description.
  /// </summary>
  public bool HasDescription { get; }

  /// <summary>
  /// Gets a value indicating whether this specification specifies its access.
  /// </summary>
  public bool HasAccess { get; }

  public ScriptParamSpec(string name, ParamType type, string prettyName = null, string description = null, ScriptParamAccess? access = null) : 
    base(name, type)
  {
    PrettyName = prettyName;
    Description = description;
    Access = access;
    
    // Whitespace-only names and descriptions count as unspecified, even though the raw strings are
    // kept.
    HasPrettyName = !string.IsNullOrWhiteSpace(PrettyName);
    HasDescription = !string.IsNullOrWhiteSpace(Description);
    HasAccess = Access.HasValue;
  }
}
