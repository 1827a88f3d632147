/*
 * Command that flips case-sensitive matching in the help browser panel and mirrors the new setting
 * in the command's own highlight.
 */
using Rhino.Runtime.Code.Languages;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Panels.Browsers;

namespace RhinoCodeEditor.Editor.Commands
{
  [CommandId("editor.toggleHelpMatchCase")]
  sealed class HelpToggleMatchCase : WithInitCommand
  {
    public HelpToggleMatchCase()
    {
      Title = "Toggle Match Case (Help Panel)".Localize();
      Description = "Toggle matching case in help panel".Localize();
    }

    public override async Task ExecuteWith(RCE rce)
    {
      rce.Browser.Help.MatchCase = !rce.Browser.Help.MatchCase;
      // Highlighted follows the flag just written, so the command shows as on exactly when help
      // matching is case-sensitive.
      Highlighted = rce.Browser.Help.MatchCase;
    }
  }
}
