// Stands in for the host SDK's tab panel colours (Rhino.UI.Internal.TabPanels.TabPanelColors), taken from the UI theme.
using Eto.Drawing;

namespace Rhino.UI.Internal.TabPanels
{
  public static class TabPanelColors
  {
    public static Color FrameBackgroundColor => ThemeSettings.Frame.Background;

    public static Color BackgroundColor => ThemeSettings.Content.Background;
  }
}
