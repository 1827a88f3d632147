using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1.Contexts;

/// <summary>
/// The identity of a script component's run context: the solve, a named phase around the
/// iterations, or one iteration of the solve (ordered by its index).
/// </summary>
public sealed class Grasshopper1ContextIdentity : ContextIdentity
{
  public Grasshopper1ContextIdentity() : base("Solve") { }

  public Grasshopper1ContextIdentity(string name, int order) : base(name, order) { }

  public Grasshopper1ContextIdentity(int iteration, int iterationCount)
    : base(iterationCount > 0 ? $"Iteration {iteration + 1} of {iterationCount}" : $"Iteration {iteration + 1}", iteration) { }
}
