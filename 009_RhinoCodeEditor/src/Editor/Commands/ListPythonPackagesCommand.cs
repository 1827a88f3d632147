/*
 * Lists the installed packages of every language matching LanguageSpec.Python. The listing is
 * grouped by language, then by environment, with one "id==version" line per package. The text goes
 * to the logger and to a viewer opened through RCL. UpdateState disables the command when no
 * Python language is registered. The StateScope flags re-run that check whenever the current state
 * or language readiness changes.
 */
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;

using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Logger;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// List current installed python packages.
/// </summary>
[CommandId(IdListPythonPackages)]
internal sealed class ListPythonPackagesCommand : WithInitCommand
{
  #region Command Build

  /// <inheritdoc/>
  public override StateScope StateScope { get; protected set; } =
    StateScope.CurrentStateChange |
    StateScope.LanguagesReadyChanged;

  /// <inheritdoc cref="ListPythonPackagesCommand"/>
  public ListPythonPackagesCommand()
  {
    Title = Rhino.UI.Localization.LocalizeString("List Python Packages", 220);
    Description = Rhino.UI.Localization.LocalizeString(
      "List installed python packages", 221);
  }

  #endregion

  #region Command Actions

  /// <inheritdoc/>
  public override Task ExecuteWith(RCE rce)
  {
    StringBuilder builder = new();

    foreach (ILanguage language in RhinoCode.Languages.WherePasses(LanguageSpec.Python))
    {
      builder.AppendLine($"========> Installed packages: \"{language.Id}\"");
      // A language whose Environs is null falls back to an empty sequence, so it contributes only
      // its header line instead of failing.
      foreach (var environ in language.Environs?.QueryEnvirons() ?? Enumerable.Empty<Rhino.Runtime.Code.Environments.IEnviron>())
      {
        builder.AppendLine($"=> Environ: \"{environ.Id}\"");
        foreach (var package in environ.QueryPackages())
        {
          // Packages are written in the pip-style requirement form, e.g. an Id "foo" with Version
          // V becomes the line "foo==V".
          builder.AppendLine($"{package.Id}=={package.Version}");
        }
      }
    }

    string content = builder.ToString();

    RhinoCode.Logger.Info(content);
    RCL.Open(rce, content);

    return Task.CompletedTask;
  }

  /// <inheritdoc/>
  public override void UpdateState(RCE rce)
  {
    base.UpdateState(rce);

    // The &= keeps any disablement already set by the base check; the command stays enabled only
    // if the base allows it and at least one Python language is registered.
    Enabled &= RhinoCode.Languages.WherePasses(LanguageSpec.Python).Any();
  }

  #endregion

  #region Static Options

  /// <summary>Command identifier.</summary>
  public const string IdListPythonPackages = "editor.listInstalledPythonPackages";

  #endregion
}
