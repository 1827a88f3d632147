/*
 * Keeps an Eto button in step with a command. The constructor copies the command's description
 * and, unless compact, its title, then listens for the command's property changes. UpdateTheme
 * loads one icon per visual state from the active theme. The state and hover handlers then swap
 * Image between those cached icons. Each state falls back to another loaded icon when the theme
 * has none for it.
 */
using System.ComponentModel;
using Eto.Drawing;
using RhinoCodeEditor.Commands;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// A button bound to a command: it runs the command, follows its enabled and highlighted state,
/// and shows the command's icon in the active theme. A compact button shows the icon alone.
/// </summary>
class CommandButton : Button, IThemedControl
{
  protected Icon m_icon;
  protected Icon m_iconHover;
  protected Icon m_iconHighlighted;
  protected Icon m_iconHighlightedHover;
  protected Icon m_iconDisabled;

  public CommandButton(BaseCommand command, bool compact)
  {
    BaseCommand = command;
    Compact = compact;
    Command = command;
    ToolTip = command.Description;
    if (!compact)
      Text = command.Title;

    command.PropertyChanged += OnCommandPropertyChanged;

    UpdateTheme();
  }

  public BaseCommand BaseCommand { get; }

  public bool Compact { get; }

  public string IconId => BaseCommand.IconId;

  public bool Highlighted => BaseCommand.Highlighted;

  public virtual void UpdateTheme()
  {
    var theme = ThemeRegistry.ActiveTheme;
    var size = Compact ? IconSize.Compact : IconSize.Default;
    m_icon = LoadIcon(theme, IconStyle.Default, size);
    // Hover, highlighted and disabled fall back to the plain icon, and highlighted-hover falls
    // back to the highlighted one. A theme that lacks a style therefore still gives that state an
    // image if the plain icon exists.
    m_iconHover = LoadIcon(theme, IconStyle.Hover, size) ?? m_icon;
    m_iconHighlighted = LoadIcon(theme, IconStyle.Highlighted, size) ?? m_icon;
    m_iconHighlightedHover = LoadIcon(theme, IconStyle.HighlightedHover, size) ?? m_iconHighlighted;
    m_iconDisabled = LoadIcon(theme, IconStyle.Disabled, size) ?? m_icon;
    UpdateActiveIcon();
  }

  /// <summary>
  /// Returns null when there is no active theme or it has no icon for this id, style and size. The
  /// caller's fallbacks take it from there.
  /// </summary>
  Icon LoadIcon(Theme theme, IconStyle style, IconSize size) =>
    theme is not null && theme.TryGetIcon(IconId, out var icon, style, size) ? icon : null;

  /// <summary>
  /// Shows the icon of the command's present state: disabled, highlighted or plain.
  /// </summary>
  protected void UpdateActiveIcon()
  {
    // Disabled takes precedence over highlighted: a button that is both disabled and highlighted
    // shows the disabled icon.
    Image = !Enabled ? m_iconDisabled : Highlighted ? m_iconHighlighted : m_icon;
  }

  void OnCommandPropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    switch (e.PropertyName)
    {
      case nameof(BaseCommand.Title):
        if (!Compact)
          Text = BaseCommand.Title;
        break;
      case nameof(BaseCommand.Description):
        ToolTip = BaseCommand.Description;
        break;
      // A new icon id changes the icon for every state, so the whole set is reloaded rather than
      // only the active one.
      case nameof(BaseCommand.IconId):
        UpdateTheme();
        break;
      case nameof(BaseCommand.Enabled):
      case nameof(BaseCommand.Highlighted):
        UpdateActiveIcon();
        break;
    }
  }

  protected override void OnMouseEnter(MouseEventArgs e)
  {
    // A disabled button keeps its disabled icon while hovered.
    if (Enabled)
      Image = Highlighted ? m_iconHighlightedHover : m_iconHover;

    base.OnMouseEnter(e);
  }

  protected override void OnMouseLeave(MouseEventArgs e)
  {
    // Leaving restores the icon the present state calls for, which undoes the hover swap.
    UpdateActiveIcon();
    base.OnMouseLeave(e);
  }
}
