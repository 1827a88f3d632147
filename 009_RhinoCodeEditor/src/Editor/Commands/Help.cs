/*
 * Help menu commands. All but one open a fixed web page through RCE.OpenUrl, need only an enabled
 * editor and have no state to update. The last one toggles older library versions in the help
 * panel. It first opens the help tray through the ToggleHelpTrayCommand found among the active
 * commands, then refreshes its own Highlighted state from the help browser.
 */
using Eto.Forms;

using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.openAcknowledgments", Keys.None, true, true)]
sealed class OpenAcknowledgmentsCommand : WithEnabledCommand
{
  public OpenAcknowledgmentsCommand()
  {
    Title = L("Acknowledgments...");
    Description = L("Open acknowledgments page in browser");
  }

  public override Task ExecuteWith(RCE rce)
  {
    // Opened through the editor's static helper. The command holds no state, so each run simply
    // opens the page again.
    RCE.OpenUrl("https://www.vendor.example/acknowledgments/#script-editor");
    return Task.CompletedTask;
  }
}

[CommandId("editor.openHelpTopics", Keys.None, true, true)]
sealed class OpenHelpTopicsCommand : WithEnabledCommand
{
  public OpenHelpTopicsCommand()
  {
    Title = L("Help Topics...");
    Description = L("Open help topics page in browser");
  }

  public override Task ExecuteWith(RCE rce)
  {
    RCE.OpenUrl("https://developer.vendor.example/api/RhinoScriptSyntax/");
    return Task.CompletedTask;
  }
}

[CommandId("editor.openRhinoPythonBasics", Keys.None, true, true)]
sealed class OpenRhinoPythonBasicsCommand : WithEnabledCommand
{
  public OpenRhinoPythonBasicsCommand()
  {
    Title = L("Rhino.Python Fundamentals...");
    Description = L("Open Rhino.Python online guide in browser");
  }

  public override Task ExecuteWith(RCE rce)
  {
    RCE.OpenUrl("https://developer.vendor.example/api/RhinoScriptSyntax/");
    return Task.CompletedTask;
  }
}

[CommandId("editor.openScriptingForum", Keys.None, true, true)]
sealed class OpenRhinoPythonDiscourseCommand : WithEnabledCommand
{
  public OpenRhinoPythonDiscourseCommand()
  {
    Title = L("Scripting Discussion on Discourse...");
    Description = L("Open scripting discussion forum in browser");
  }

  public override Task ExecuteWith(RCE rce)
  {
    RCE.OpenUrl("https://forum.vendor.example/c/scripting/11");
    return Task.CompletedTask;
  }
}

[CommandId("editor.openRhinoPythonGuide", Keys.None, true, true)]
sealed class OpenRhinoPythonGuideCommand : WithEnabledCommand
{
  public OpenRhinoPythonGuideCommand()
  {
    Title = L("Rhino.Python Online...");
    Description = L("Open Rhino.Python online guide in browser");
  }

  public override Task ExecuteWith(RCE rce)
  {
    RCE.OpenUrl("https://developer.vendor.example/guides/rhinopython/");
    return Task.CompletedTask;
  }
}

[CommandId("editor.openRhinoPythonSamples", Keys.None, true, true)]
sealed class OpenRhinoPythonSamplesCommand : WithEnabledCommand
{
  public OpenRhinoPythonSamplesCommand()
  {
    Title = L("Rhino.Python Samples...");
    Description = L("Open Rhino.Python online samples in browser");
  }

  public override Task ExecuteWith(RCE rce)
  {
    RCE.OpenUrl("https://developer.vendor.example/samples/#rhinopython");
    return Task.CompletedTask;
  }
}

[CommandId("editor.openScriptingGuides", Keys.None, true, true)]
sealed class OpenScriptingGuidesCommand : WithEnabledCommand
{
  public OpenScriptingGuidesCommand()
  {
    Title = L("Scripting Guide...");
    Description = L("Open online scripting guides in browser");
  }

  public override Task ExecuteWith(RCE rce)
  {
    RCE.OpenUrl("https://developer.vendor.example/guides/scripting/");
    return Task.CompletedTask;
  }
}

[CommandId("editor.toggleLegacyHelpTray", Keys.None, true, true)]
sealed class ToggleLegacyHelpTrayCommand : WithInitCommand
{
  public ToggleLegacyHelpTrayCommand()
  {
    // The title names the previous major release, so major version 8 gives "Toggle Rhino 7
    // Libraries in Help".
    Title = string.Format(LOC.STR("Toggle Rhino {0} Libraries in Help"),
      RhinoApp.Version.Major - 1);
    Description = L("Show older versions of Rhino and Grasshopper " +
      "libraries in help panel");
  }

  public override async Task ExecuteWith(RCE rce)
  {
    // The help tray is opened through its own toggle command, with a true argument, before the
    // libraries change. This way the result is visible in the help panel.
    var toggle = rce.ActiveCommands.Find<ToggleHelpTrayCommand>();
    toggle.Execute(new EditorLayoutToggleArgs(true));
    // Awaited so that HasLegacyLibraries, read two steps later, already reflects the new setting.
    await rce.Browser.Help.ToggleLegacyLibraries();
    rce.Browser.Help.FocusSearchBox();
    Highlighted = rce.Browser.Help.HasLegacyLibraries;
  }

  public override void UpdateState(RCE rce)
  {
    base.UpdateState(rce);

    // Disabled whenever the help tray cannot be activated. Highlighted is refreshed on each update
    // so it tracks changes made through other paths.
    Enabled = Enabled && rce.Browser.CanActivateTray(Panels.BrowsersTray.Help);
    Highlighted = rce.Browser.Help.HasLegacyLibraries;
  }
}
