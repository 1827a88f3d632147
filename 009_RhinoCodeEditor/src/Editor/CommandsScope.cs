/*
 * Command change flags: Any covers the low eight bits, and Editor equals Any.
 */
namespace RhinoCodeEditor.Editor;

[Flags]
enum CommandsScope : ulong
{
  None = 0,
  Any = 0x00000000000000FF,
  Editor = Any
}
