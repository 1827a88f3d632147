/*
 * Workspace style property that holds the window and control board and can trigger a theme change.
 */
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor;

interface IStyle : IWorkspaceProperty<StyleScope, IStyleChange>
{
  WorkspaceEditorWindow Window { get; set; }
  IControlBoard ControlBoard { get; set; }

  void TriggerThemeChange();
}
