using Rhino;
using Rhino.Commands;
using Rhino.Runtime.Code.Languages;

namespace RhinoCodePlatform.GH;

/// <summary> Implemented by a script object that runs as (part of) a host command: it receives the command's arguments. </summary>
public interface IScriptCommand
{
  /// <summary> The command running the script, when arguments were set. </summary>
  Command Command { get; }
  /// <summary> The document the command runs on. </summary>
  RhinoDoc Document { get; }
  /// <summary> The run mode of the command. </summary>
  RunMode Mode { get; }
  /// <summary> The language of the script. </summary>
  LanguageSpec LanguageSpec { get; }

  /// <summary> Sets the command arguments before the script runs. </summary>
  void SetArguments(Command command, RhinoDoc doc, RunMode mode);
}
