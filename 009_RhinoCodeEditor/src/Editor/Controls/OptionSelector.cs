using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Controls;

/// <summary>
/// One three-state option: unset (the shared default applies), on or off. A disabled option shows
/// its disabled text and keeps no value.
/// </summary>
internal class OptionSelector : Panel
{
  private readonly Label _title = new();
  private readonly DropDown _choices = new();
  private bool? _defaultValue;

  public string DisabledText { get; set; } = string.Empty;

  /// <summary>
  /// The value that applies while the option is unset; the first choice names it.
  /// </summary>
  public bool? DefaultValue
  {
    get => _defaultValue;
    set
    {
      _defaultValue = value;
      UpdateChoices(Get());
    }
  }

  public OptionSelector(string title, string description = null)
  {
    _title.Text = title;
    _title.ToolTip = description;
    _choices.ToolTip = description;
    UpdateChoices(null);

    Content = new TableLayout
    {
      Spacing = new Size(Theme.LayoutSpacing, 0),
      Rows = { new TableRow(new TableCell(_title, true), _choices) }
    };
  }

  public bool? Get() => _choices.Enabled ? _choices.SelectedIndex switch { 1 => true, 2 => false, _ => null } : null;

  public void Set(bool? value)
  {
    _choices.Enabled = true;
    UpdateChoices(value);
  }

  public void Disable()
  {
    _choices.Enabled = false;
    _choices.Items.Clear();
    _choices.Items.Add(DisabledText);
    _choices.SelectedIndex = 0;
  }

  public void UpdateTheme()
  {
    _title.TextColor = ThemeRegistry.ActiveTheme?.TextColor ?? _title.TextColor;
  }

  private void UpdateChoices(bool? value)
  {
    if (!_choices.Enabled)
      return;

    string unset = Rhino.UI.LOC.STR(_defaultValue switch { true => "Default (On)", false => "Default (Off)", _ => "Default" });
    _choices.Items.Clear();
    _choices.Items.Add(unset);
    _choices.Items.Add(Rhino.UI.LOC.STR("On"));
    _choices.Items.Add(Rhino.UI.LOC.STR("Off"));
    _choices.SelectedIndex = value switch { true => 1, false => 2, _ => 0 };
  }
}
