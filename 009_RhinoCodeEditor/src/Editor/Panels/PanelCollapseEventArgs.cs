/*
 * Event data carrying whether a panel is now collapsed.
 */
namespace RhinoCodeEditor.Editor.Panels;

internal sealed class PanelCollapseEventArgs : EventArgs
{
  public bool Collapsed { get; }

  public PanelCollapseEventArgs(bool collapsed)
  {
    Collapsed = collapsed;
  }
}
