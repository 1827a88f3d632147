// Stands in for Eto's WPF conversions: Eto colours as WPF colours and brushes.
namespace Eto.Wpf
{
  public static class WpfConversions
  {
    public static System.Windows.Media.Color ToWpf(this Eto.Drawing.Color color)
    {
      return System.Windows.Media.Color.FromArgb((byte)color.Ab, (byte)color.Rb, (byte)color.Gb, (byte)color.Bb);
    }

    public static System.Windows.Media.SolidColorBrush ToWpfBrush(this Eto.Drawing.Color color)
    {
      return new System.Windows.Media.SolidColorBrush(color.ToWpf());
    }
  }
}
