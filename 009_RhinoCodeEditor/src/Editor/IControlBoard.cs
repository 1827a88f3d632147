/*
 * Control board that exposes its menu controller and its dashboard controller.
 */
namespace RhinoCodeEditor.Editor;

interface IControlBoard
{
  IControlMenu MenuController { get; }
  IControlDashboard DashboardController { get; }
}
