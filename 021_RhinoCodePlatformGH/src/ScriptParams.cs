using System.Collections.Generic;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.GH;

/// <summary>
/// Represents a collection of parameters received and provided through Grasshopper.
/// Used by all <see cref="Script"/> and <see cref="Script{TScriptInstance}"/>.
/// </summary>
public sealed class ScriptParams : ParamCollection
{
    /// <summary> Initializes a new empty collection. </summary>
    public ScriptParams() { }
    /// <summary> Initializes a collection receiving a list of existing parameters. </summary>
    /// <param name="parameter"> The parameters to initialize the collection with. </param>
    public ScriptParams(IEnumerable<Param> parameter) : base(parameter) { }
}
