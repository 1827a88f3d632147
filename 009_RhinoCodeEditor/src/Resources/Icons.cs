namespace RhinoCodeEditor.Resources;

/// <summary>
/// Icons of the editor's windows. The editor ships no icon art here, so each is a blank
/// (transparent) icon of its size.
/// </summary>
static class Icons
{
  public static Image ConsoleIcon32 { get; } = new Bitmap(32, 32, PixelFormat.Format32bppRgba);

  public static Image ConsoleIcon24 { get; } = new Bitmap(24, 24, PixelFormat.Format32bppRgba);
}
