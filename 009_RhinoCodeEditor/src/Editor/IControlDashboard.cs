/*
 * Dashboard panel that is refreshed for a theme and a compact flag.
 */
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor;

interface IControlDashboard
{
  Panel Panel { get; }

  void Refresh(Theme theme, bool compact);
}
