/*
 * Builds a plain-text report of each scripting platform's reference assembly paths and shows it in
 * both the log and a viewer opened through RCL. ExecuteWith walks RhinoCode.Platforms in order.
 * For each platform it writes a header naming the platform Id, then one line per reference Path.
 * It hands the finished text to the logger and to RCL.Open. Nothing is kept between runs, so every
 * execution rebuilds the list from the current platforms.
 */
using System.Text;
using System.Threading.Tasks;

using Rhino.Runtime.Code;

using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Logger;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// List platform default assemblies.
/// </summary>
[CommandId(IdListPlatformAssemblies)]
internal sealed class ListPlatformAssembliesCommand : WithInitCommand
{
  #region Command Build

  /// <inheritdoc cref="ListPlatformAssembliesCommand"/>
  public ListPlatformAssembliesCommand()
  {
    Title = Rhino.UI.Localization.LocalizeString("List Platform Assemblies", 712);
    Description = Rhino.UI.Localization.LocalizeString(
      "List assemblies provided by each scripting platform", 713);
  }

  #endregion

  #region Command Actions

  /// <inheritdoc/>
  public override Task ExecuteWith(RCE rce)
  {
    StringBuilder builder = new();

    foreach (var platform in RhinoCode.Platforms)
    {
      // The blank line before each header separates platform sections, so the report starts with
      // an empty line.
      builder.AppendLine();
      builder.AppendLine($"> Platform reference assemblies ({platform.Id})");

      foreach (var reference in platform.References!)
      {
        builder.AppendLine(reference.Path);
      }
    }

    string content = builder.ToString();

    RhinoCode.Logger.Info(content);
    RCL.Open(rce, content);

    // All work above runs synchronously, so an already completed task is returned.
    return Task.CompletedTask;
  }

  #endregion

  #region Static Options

  /// <summary>Command identifier.</summary>
  public const string IdListPlatformAssemblies = "editor.listPlatformAssemblies";

  #endregion
}
