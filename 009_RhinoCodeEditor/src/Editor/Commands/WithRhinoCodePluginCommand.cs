using Rhino;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// A command on the scripting plug-in's own settings (its root path, read by the platform at
/// start-up), enabled as the editor-ready commands are.
/// </summary>
abstract class WithRhinoCodePluginCommand : WithEditorReadyCommand
{
  /// <summary>
  /// The scripting plug-in's id, whose settings the platform reads the root path from.
  /// </summary>
  static readonly Guid s_rhinoCodePluginId = new Guid("c9cba87a-23ce-4f15-a918-97645c05cde7");

  protected static PersistentSettings GetSettings() => PersistentSettings.FromPlugInId(s_rhinoCodePluginId);
}
