/*
 * Event arguments for a command run: the target code, which is null with the parameterless
 * constructor, and a settable Cancel flag.
 */
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code;
using RhinoCodeEditor.Editor;

namespace RhinoCodeEditor.Commands;

public class CommandArgs : EventArgs
{
  public ICode TargetCode { get; }
  public bool Cancel { get; set; } 

  public CommandArgs()
  {
  }

  public CommandArgs(ICode code)
  {
    this.TargetCode = code;
  }

}
