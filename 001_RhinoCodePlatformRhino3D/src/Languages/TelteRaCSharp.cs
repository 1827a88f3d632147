/*
 * Sets up a Roslyn C# language using the identity's name and taxon id. It adds the platform
 * runtime references and this assembly, and gives each new code the shared environment.
 */
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages.Roslyn;

namespace RhinoCodePlatform.Rhino3D.Languages.CSharp;

sealed class TelteRaCSharp : CSharp<TelteRaCSharpCode>
{
  public TelteRaCSharp(Rhino.Runtime.Code.Languages.LanguageIdentity identity) : base(identity.Name, identity.Taxon.Id)
  {
    RuntimeSupport.ApplyRuntimeReferences(Runtime);
    Runtime.References.Add(typeof(TelteRaCSharp).Assembly);
  }

  public override TelteRaCSharpCode CreateCode()
  {
    return new TelteRaCSharpCode(this, Environs.Shared);
  }
}
