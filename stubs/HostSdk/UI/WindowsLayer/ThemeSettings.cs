// Stands in for the host's UI theme (Rhino.UI.ThemeSettings): the light theme's colours and the theme-changed event.
using System;
using Eto.Drawing;

namespace Rhino.UI
{
  public static class ThemeSettings
  {
    public static event EventHandler ThemeChanged;

    /// <summary>The content colours; the theme does not change here, so ThemeChanged is not raised.</summary>
    public static ContentColors Content { get; } = new ContentColors();

    /// <summary>The frame colours around panels and tabs.</summary>
    public static StateColors Frame { get; } = new StateColors { Background = Color.FromArgb(225, 225, 225) };
  }

  public class StateColors
  {
    public Color Background { get; set; } = Colors.White;
    public Color Text { get; set; } = Colors.Black;
    public Color Border { get; set; } = Colors.DarkGray;
  }

  public class EnabledDisabled
  {
    public Color Enabled { get; set; } = Colors.Black;
    public Color Disabled { get; set; } = Colors.Gray;
  }

  public class StateSet
  {
    public StateColors Enabled { get; set; } = new StateColors();
    public StateColors EnabledHover { get; set; } = new StateColors { Border = Colors.SteelBlue };
    public StateColors Disabled { get; set; } = new StateColors { Text = Colors.Gray };
  }

  public class ContentColors
  {
    public Color Background { get; set; } = Color.FromArgb(240, 240, 240);
    public Color Divider { get; set; } = Colors.LightGrey;
    public Color Highlight { get; set; } = Color.FromArgb(0, 120, 215);
    public EnabledDisabled Text { get; set; } = new EnabledDisabled();
    public StateSet Entry { get; set; } = new StateSet();
    public StateSet List { get; set; } = new StateSet();
    public StateSet Link { get; set; } = new StateSet { Enabled = new StateColors { Background = Colors.Transparent, Text = Colors.Blue } };
  }
}
