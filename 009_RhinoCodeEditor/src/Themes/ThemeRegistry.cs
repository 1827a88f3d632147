using Rhino.Runtime.Code.Display;

namespace RhinoCodeEditor.Themes;

/// <summary>
/// Holds the active theme; setting another theme raises <see cref="ActiveThemeChanged"/>.
/// </summary>
public static class ThemeRegistry
{
  static Theme s_activeTheme;

  public static event Action ActiveThemeChanged;

  public static Theme ActiveTheme
  {
    get => s_activeTheme;
    set
    {
      if (ReferenceEquals(s_activeTheme, value))
        return;

      s_activeTheme = value;
      OnActiveThemeChanged();
    }
  }

  public static bool IsDark => s_activeTheme?.IsDark ?? false;

  public static Appearance Appearance => IsDark ? Appearance.Dark : Appearance.Light;

  /// <summary>
  /// The theme storage-site dialogs are shown in, following the active theme.
  /// </summary>
  public static StorageSiteTheme StorageSiteTheme => IsDark ? StorageSiteTheme.Dark : StorageSiteTheme.Light;

  internal static void OnActiveThemeChanged() => ActiveThemeChanged?.Invoke();
}
