namespace RhinoCodeEditor.Controls;

/// <summary>
/// Base values match ANSI SGR colour offsets: the foreground code is 30 plus the value and the
/// background code is 40 plus. For example, Red 1 gives 31 and 41, and BrightRed 61 gives 91 and
/// 101. Keep the gap between 9 and 60.
/// </summary>
enum TerminalColor
{
  /// <summary>
  /// Black.
  /// </summary>
  Black = 0,

  /// <summary>
  /// Red.
  /// </summary>
  Red = 1,

  /// <summary>
  /// Green.
  /// </summary>
  Green = 2,

  /// <summary>
  /// Yellow.
  /// </summary>
  Yellow = 3,

  /// <summary>
  /// Blue.
  /// </summary>
  Blue = 4,

  /// <summary>
  /// Magenta.
  /// </summary>
  Magenta = 5,

  /// <summary>
  /// Cyan.
  /// </summary>
  Cyan = 6,

  /// <summary>
  /// White.
  /// </summary>
  White = 7,

  /// <summary>
  /// Resets the foreground or background color.
  /// </summary>
  Reset = 8,

  /// <summary>
  /// Default color.
  /// </summary>
  Default = 9,

  /// <summary>
  /// Bright black.
  /// </summary>
  BrightBlack = 60,

  /// <summary>
  /// Bright red.
  /// </summary>
  BrightRed = 61,

  /// <summary>
  /// Bright green.
  /// </summary>
  BrightGreen = 62,

  /// <summary>
  /// Bright yellow.
  /// </summary>
  BrightYellow = 63,

  /// <summary>
  /// Bright blue.
  /// </summary>
  BrightBlue = 64,

  /// <summary>
  /// Bright magenta.
  /// </summary>
  BrightMagenta = 65,

  /// <summary>
  /// Bright cyan.
  /// </summary>
  BrightCyan = 66,

  /// <summary>
  /// Bright white.
  /// </summary>
  BrightWhite = 67,
}
