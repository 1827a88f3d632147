/*
 * Opens the operating system's file browser on the RhinoCode directory. The command adds no
 * enablement check beyond its base class.
 */
using System.Threading.Tasks;

using Rhino.Runtime.Code;

using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Open file system with RhinoCode folder.
/// </summary>
[CommandId(IdOpenRhinoCodeCache)]
internal sealed class OpenRhinoCodeCacheCommand : WithInitCommand
{
  #region Command Build

  /// <inheritdoc cref="OpenRhinoCodeCacheCommand"/>
  public OpenRhinoCodeCacheCommand()
  {
    Title = Rhino.UI.Localization.LocalizeString("Open Cache Directory", 224);
    Description = Rhino.UI.Localization.LocalizeString(
      "Open cache/staging directory", 225);
  }

  #endregion

  #region Command Command

  /// <inheritdoc/>
  public override Task ExecuteWith(RCE rce)
  {
    // RhinoCode.Directory is the root currently in use, which can differ from
    // RhinoCode.DefaultDirectory after the root path setting has been changed.
    RCE.OpenFileBrowser(RhinoCode.Directory);

    return Task.CompletedTask;
  }

  #endregion

  #region Static Options

  /// <summary>Command identifier.</summary>
  public const string IdOpenRhinoCodeCache = "editor.openRhinoCodeCache";

  #endregion
}
