using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages.Roslyn;

namespace RhinoCodePlatform.Rhino3D.Languages;

sealed class TelteRaCSharp : CSharp<TelteRaCSharpCode>
{
  /// <summary>
  /// The host references are added before this assembly, so scripts can use the helper types.
  /// </summary>
  public TelteRaCSharp() : base("C#", "teltera.roslyn.csharp")
  {
    Rhino3DPlatform.ApplyRuntimeReferences(Runtime);
    Runtime.References.Add(typeof(TelteRaCSharp).Assembly);
  }

  public override TelteRaCSharpCode CreateCode()
  {
    // Every code object shares the environ in Environs.Shared.
    return new TelteRaCSharpCode(this, Environs.Shared);
  }
}
