/*
 * Command, tagged with DeactivatedCommand, that flips whether help-panel searches include methods
 * and mirrors the new flag in its highlight.
 */
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Panels.Browsers;

namespace RhinoCodeEditor.Editor.Commands
{
  [DeactivatedCommand]
  [CommandId("editor.toggleHelpMatchMethod")]
  sealed class HelpToggleMatchMethod : WithInitCommand
  {
    public HelpToggleMatchMethod()
    {
      Title = "Toggle Search Methods".Localize();
      Description = "Toggle including methods in search".Localize();
    }

    public override async Task ExecuteWith(RCE rce)
    {
      rce.Browser.Help.MatchMethod = !rce.Browser.Help.MatchMethod;
      // Read after the flip, so highlight and flag always agree.
      Highlighted = rce.Browser.Help.MatchMethod;
    }
  }
}
