namespace RhinoCodeEditor.Controls;

/// <summary>
/// Default is 0, so an unset style shows both the text and the progress bar.
/// </summary>
enum ControlBoardProgressTrayStyle
{
  /// <summary>
  /// Use the default display style of text over progress bar.
  /// </summary>
  Default,
  /// <summary>
  /// Use text over message but hide the progress bar.
  /// </summary>
  TextOnMessage,
  /// <summary>
  /// Hide both progress and text and just display the message.
  /// </summary>
  Hidden
}
