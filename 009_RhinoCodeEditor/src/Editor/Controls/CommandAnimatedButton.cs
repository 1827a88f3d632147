/*
 * Themed version of the base command animated button that registers under a style key.
 */
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Commands;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Controls;

[Style("rhinocode.editor.commandAnimatedButton")]
internal class CommandAnimatedButton : RhinoCodeEditor.Controls.CommandAnimatedButton, IStyledControl
{
  public CommandAnimatedButton(BaseCommand command, Boolean compact = false)
    : base(command, compact)
  { }

  /// <summary>
  /// The RCE argument is ignored; only the active theme is reapplied, matching the Theme style
  /// scope.
  /// </summary>
  public void UpdateStyle(RCE rce) => UpdateTheme();

  public StyleScope StyleScope => StyleScope.Theme;
}
