// Stands in for the WPF toolkit's theme resource keys: component keys a theme dictionary sets brushes under.
using System.Windows;

namespace Xceed.Wpf.Toolkit.Themes
{
  public static class ResourceKeys
  {
    public static readonly ComponentResourceKey ControlNormalBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlNormalBorderKey");
    public static readonly ComponentResourceKey ControlMouseOverBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlMouseOverBorderKey");
    public static readonly ComponentResourceKey ControlSelectedBorderKey = new ComponentResourceKey(typeof(ResourceKeys), "ControlSelectedBorderKey");
  }
}
