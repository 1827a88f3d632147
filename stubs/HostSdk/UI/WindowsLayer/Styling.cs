// Stands in for the host's styled Eto controls (Rhino.UI.Controls) as the Windows layer's styles touch them: the colour-styling switch, dividers, sections, expanders, group borders and links.
using System;
using Eto.Drawing;
using Eto.Forms;

namespace Rhino.UI.Controls
{
  public static class RhinoLayout
  {
    [Flags]
    public enum DisablePanelColorStylingProperty
    {
      None = 0,
      Foreground = 1,
      Background = 2,
      All = Foreground | Background
    }

    static readonly object g_key = new object();

    /// <summary>True when styling was switched off on the control, with what was switched off.</summary>
    public static bool TryGetDisablePanelColorStyling(this Eto.Forms.Control control, out DisablePanelColorStylingProperty value)
    {
      value = control.Properties.Get<DisablePanelColorStylingProperty>(g_key);
      return control.Properties.ContainsKey(g_key);
    }
  }

  public class Divider : Drawable
  {
    public Color Color { get; set; }
  }

  public interface ICollapsibleSectionHolder
  {
    System.Drawing.Color BackgroundColor { get; set; }
  }

  public class CollapsibleSectionContainerHandler
  {
    public Color BackgroundColor { get; set; }
    public Eto.Forms.Control Header { get; set; }
  }

  public class EtoCollapsibleSection : Panel
  {
  }

  public class EtoCollapsibleSectionHolder : Panel, ICollapsibleSectionHolder
  {
    System.Drawing.Color ICollapsibleSectionHolder.BackgroundColor { get; set; }
  }

  public class EtoExpanderHandler
  {
    public Divider Divider { get; } = new Divider();
  }

  public class ExpanderHeader : Panel
  {
    public Divider Divider { get; } = new Divider();
  }

  public class GroupBoxBorder : Panel
  {
  }

  public class HyperLink : LinkButton
  {
    public Color BackColor { get => BackgroundColor; set => BackgroundColor = value; }
    public Color TextColorDisabled { get => DisabledTextColor; set => DisabledTextColor = value; }
  }
}
