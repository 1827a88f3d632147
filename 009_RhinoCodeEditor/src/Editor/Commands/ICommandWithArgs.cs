/*
 * Command carrying optional struct arguments; Execute takes a value of that type.
 */
namespace RhinoCodeEditor.Editor.Commands;

interface ICommandWithArgs<TArgType> : RhinoCodeEditor.Commands.ICommand where TArgType : struct
{
  TArgType? Arguments { get; set; }
  void Execute(TArgType args);
}
