using System.ComponentModel;

namespace RhinoCodeEditor.Editor;

[Flags]
enum OptionsScope : ulong
{
  None = 0,
  /// <summary>
  /// Any spans eight bits: the three defined ones plus five unused, so testing against Any matches
  /// every option flag.
  /// </summary>
  Any = 0x00000000000000FF,
  EditingOptions = 0x0000000000000001,
  EditorOptions = 0x0000000000000002,
  LayoutOptions = 0x0000000000000004,
  /// <summary>
  /// The editor window follows the layout options (its splitters show the browser and console).
  /// </summary>
  Editor = LayoutOptions
}
