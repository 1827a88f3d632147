namespace RhinoCodeEditor.Editor;

[Flags]
enum StyleScope : ulong
{
  None = 0,
  /// <summary>
  /// Any spans eight bits: the three defined ones plus five unused.
  /// </summary>
  Any = 0x00000000000000FF,
  Theme = 0x0000000000000001,
  Window = 0x0000000000000002,
  ControlBoard = 0x0000000000000004,
  /// <summary>
  /// The editor window restyles its prompt and splitters on a theme change and moves on a window change.
  /// </summary>
  Editor = Theme | Window,
}
