/*
 * Command that opens the online scripting guide page in a browser through RCE.OpenUrl. Its enabled
 * state comes from the WithEnabledCommand base.
 */
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Logger;

namespace RhinoCodeEditor.Editor.Commands
{
  [CommandId("editor.openScriptingGuides")]
  sealed class OpenScriptingGuidesCommands : WithEnabledCommand
  {
    public OpenScriptingGuidesCommands()
    {
      Title = "Scripting Guide...".Localize();
      Description = "Open online scripting guides in browser".Localize();
    }

    public override async Task ExecuteWith(RCE rce)
    {
      RCE.OpenUrl("https://developer.docs-portal.example/guides/scripting/");
    }
  }
}
