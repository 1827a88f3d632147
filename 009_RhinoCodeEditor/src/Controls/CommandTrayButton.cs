/*
 * Draws a command as a clickable icon on a Drawable instead of a native button. UpdateTheme caches
 * three icons and the marker colour from the active theme. OnPaint picks the icon from the
 * command's enabled and highlighted state on every paint, so any change to the command only needs
 * a repaint. Releasing the mouse over it runs the command if the command is enabled.
 */
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using RhinoCodeEditor.Commands;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// A flat icon button for a control board tray. It runs its command on click and, while the
/// command is highlighted, draws a marker line in the accent colour at the marker alignment
/// (top, bottom, or along the left edge when stretched).
/// </summary>
internal class CommandTrayButton : Drawable, IThemedControl
{
  private readonly BaseCommand _command;
  private readonly bool _compact;
  private Icon _icon;
  private Icon _iconHighlighted;
  private Icon _iconDisabled;
  private Color _markerColor = Colors.Blue;

  public CommandTrayButton(BaseCommand command, bool compact)
  {
    _command = command;
    _compact = compact;
    ToolTip = command.Description;
    command.PropertyChanged += OnCommandPropertyChanged;
    UpdateTheme();
  }

  public VerticalAlignment MarkerAlignment { get; set; } = VerticalAlignment.Bottom;

  public int MarkerThickness { get; set; } = 2;

  public virtual void UpdateTheme()
  {
    Theme theme = ThemeRegistry.ActiveTheme;
    // With no active theme, the cached icons and marker colour stay as they were; at first the
    // marker colour is blue.
    if (theme is null)
      return;
    IconSize size = _compact ? IconSize.Compact : IconSize.Default;
    _icon = theme.TryGetIcon(_command.IconId, out Icon icon, IconStyle.Default, size) ? icon : null;
    _iconHighlighted = theme.TryGetIcon(_command.IconId, out icon, IconStyle.Highlighted, size) ? icon : _icon;
    _iconDisabled = theme.TryGetIcon(_command.IconId, out icon, IconStyle.Disabled, size) ? icon : _icon;
    _markerColor = theme.AccentTextColor;
    Invalidate();
  }

  protected override void OnPaint(PaintEventArgs e)
  {
    base.OnPaint(e);
    // Disabled wins over highlighted. A missing highlighted or disabled icon was already replaced
    // by the plain one.
    Icon icon = !_command.Enabled ? _iconDisabled : _command.Highlighted ? _iconHighlighted : _icon;
    if (icon != null)
      e.Graphics.DrawImage(icon, (Width - icon.Width) / 2f, (Height - icon.Height) / 2f);
    // No marker is drawn unless the command is highlighted, and a thickness of zero or less turns
    // the marker off.
    if (!_command.Highlighted || MarkerThickness <= 0)
      return;
    // Any alignment other than Top or Stretch, Center included, gives a bottom line, and Stretch
    // gives a vertical bar on the left edge. For example, thickness 2 in a 32 by 28 button at
    // Bottom fills (0, 26, 32, 2).
    RectangleF marker = MarkerAlignment switch
    {
      VerticalAlignment.Top => new RectangleF(0, 0, Width, MarkerThickness),
      VerticalAlignment.Stretch => new RectangleF(0, 0, MarkerThickness, Height),
      _ => new RectangleF(0, Height - MarkerThickness, Width, MarkerThickness),
    };
    e.Graphics.FillRectangle(_markerColor, marker);
  }

  protected override void OnMouseUp(MouseEventArgs e)
  {
    base.OnMouseUp(e);
    // Enabled is checked at release time, so a click on a disabled command does nothing.
    if (_command.Enabled)
      _command.Execute();
  }

  /// <summary>
  /// Every property change just repaints, since OnPaint reads the command's state afresh.
  /// </summary>
  private void OnCommandPropertyChanged(object sender, PropertyChangedEventArgs e) => Invalidate();
}
