/*
 * Declares a script command whose code can be read and replaced.
 */
using Rhino.Runtime.Code;

namespace RhinoCodePlatform.GH.Context
{
  public interface IScriptCommandProxy : IScriptCommand
  {
    Code Code {  get; }

    void SetCode(Code code);
  }
}
