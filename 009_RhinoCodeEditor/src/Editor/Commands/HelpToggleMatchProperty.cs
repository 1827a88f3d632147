/*
 * Command, tagged with DeactivatedCommand, that flips whether help-panel searches include
 * properties and mirrors the new flag in its highlight.
 */
using Eto.Forms;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Panels.Browsers;

namespace RhinoCodeEditor.Editor.Commands
{
  [DeactivatedCommand]
  [CommandId("editor.toggleHelpMatchProperty")]
  sealed class HelpToggleMatchProperty : WithInitCommand
  {
    public HelpToggleMatchProperty()
    {
      Title = "Toggle Search Properties".Localize();
      Description = "Toggle including properties in search".Localize();
    }

    public override async Task ExecuteWith(RCE rce)
    {
      rce.Browser.Help.MatchProperty = !rce.Browser.Help.MatchProperty;
      // Read back after the flip, so highlight and flag stay in step.
      Highlighted = rce.Browser.Help.MatchProperty;
    }
  }
}
