/*
 * Lets the user choose a directory and stores it as the "RootPath" plugin setting, which becomes
 * the scripting root once Rhino restarts. ExecuteWith needs persistent settings and a local
 * storage site for Eto forms. It opens a themed site context on rce, asks for a path and saves it
 * as a file-system path. It then triggers RhinoCodeSettingsChanged and tells the user to restart.
 * A null settings object, a missing site or a null chosen path each end the command without
 * changes.
 */
using Eto.Forms;

using Rhino;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;

using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Themes;

using System.Threading.Tasks;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Change RhinoCode Directory.
/// </summary>
[CommandId(IdSetRootPath)]
internal sealed class SetRhinoCodeDirectoryCommand : WithRhinoCodePluginCommand
{
  #region Command Build

  /// <inheritdoc cref="SetRhinoCodeDirectoryCommand"/>
  public SetRhinoCodeDirectoryCommand()
  {
    Title = Rhino.UI.Localization.LocalizeString("Set Scripting Root Path (.rhinocode)", 414);
    Description = Rhino.UI.Localization.LocalizeString(
      "This is where languages are initialized and packages are installed", 415);
  }

  #endregion

  #region Command Actions

  /// <inheritdoc/>
  public override Task ExecuteWith(RCE rce)
  {
    PersistentSettings settings = GetSettings();
    if (settings is not null)
    {
      IStorageSite storageSite = RhinoCode.StorageSites.LocalSite<Form>();
      if (storageSite is not null)
      {
        using IStorageSiteContext<Form> fileSiteContext = storageSite.Open<Form>(
          rce, ThemeRegistry.StorageSiteTheme);
        // The using declaration disposes the site context when the enclosing block ends, after the
        // setting has been written.
        System.Uri path = fileSiteContext.GetPath(
          Rhino.UI.Localization.LocalizeString("Select Root Directory", 416));

        // A null path means no directory was returned, so nothing is stored or announced.
        if (path is not null)
        {
          // ToPath converts the Uri to a plain path string before storing it under the key
          // ResetRhinoCodeDirectoryCommand clears.
          settings.SetString("RootPath", path.ToPath());

          // ResetRhinoCodeDirectoryCommand is scoped to this event, so triggering it lets that
          // command re-evaluate and become enabled.
          rce.ActiveState.Trigger(StateScope.RhinoCodeSettingsChanged);
          rce.ShowInfo("Scripting root changed. Restart Rhino");
        }
      }
    }

    return Task.CompletedTask;
  }

  #endregion

  #region Static Options

  /// <summary>Command identifier.</summary>
  public const string IdSetRootPath = "editor.setRhinoCodeRootPath";

  #endregion
}
