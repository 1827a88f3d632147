using System.Windows;
using System.Windows.Media;
using Rhino.UI;
using Rhino.UI.Controls.Thumbnaillist;
using RhinoWindows.Controls;

namespace RhinoWindows.Runtime
{
  /// <summary>
  /// The Windows layer's Eto handlers and styles, and the theme colours as WPF resources.
  /// </summary>
  static class EtoStyles
  {
    static ResourceDictionary g_color_dictionary;

    /// <summary>
    /// Registers the Windows handlers of the host's own Eto controls on the platform.
    /// </summary>
    public static void Apply(Eto.Wpf.Platform platform)
    {
      platform.Add<ThumbnailList.IHandler>(() => new ThumbnailListHandler());
    }

    /// <summary>
    /// Controls still on the system default font get the host's normal font.
    /// </summary>
    public static void SetDefaultFont()
    {
      Eto.Style.Add<Eto.Forms.CommonControl>(null, control => control.Font = EtoFonts.NormalFont);
    }

    /// <summary>
    /// The theme's content colours as brushes, under the keys themes/WpfStyles.xaml reads.
    /// </summary>
    public static ResourceDictionary WpfColorDictionary
    {
      get
      {
        if (g_color_dictionary == null)
        {
          g_color_dictionary = new ResourceDictionary();
          g_color_dictionary["RhinoBackgroundBrush"] = Brush(ThemeSettings.Content.Background);
          g_color_dictionary["RhinoTextBrush"] = Brush(ThemeSettings.Content.Text.Enabled);
          g_color_dictionary["RhinoDisabledTextBrush"] = Brush(ThemeSettings.Content.Text.Disabled);
          g_color_dictionary["RhinoHighlightBrush"] = Brush(ThemeSettings.Content.Highlight);
          g_color_dictionary["RhinoBorderBrush"] = Brush(ThemeSettings.Content.Entry.Enabled.Border);
        }
        return g_color_dictionary;
      }
    }

    static SolidColorBrush Brush(Eto.Drawing.Color color) => new SolidColorBrush(Color.FromArgb((byte)color.Ab, (byte)color.Rb, (byte)color.Gb, (byte)color.Bb));
  }
}
