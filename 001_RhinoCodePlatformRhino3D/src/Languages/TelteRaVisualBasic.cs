/*
 * Sets up Roslyn Visual Basic for Rhino. It adds the platform references and this assembly, and
 * gives new code the shared environment.
 */
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages.Roslyn;

namespace RhinoCodePlatform.Rhino3D.Languages;

sealed class TelteRaVisualBasic : VisualBasic<TelteRaVisualBasicCode>
{
  public TelteRaVisualBasic() : base("VisualBasic", "teltera.roslyn.visualbasic")
  {
    Rhino3DPlatform.ApplyRuntimeReferences(Runtime);
    Runtime.References.Add(typeof(TelteRaVisualBasic).Assembly);
  }

  public override TelteRaVisualBasicCode CreateCode()
  {
    return new TelteRaVisualBasicCode(this, Environs.Shared);
  }
}
