/*
 * Command that builds one text report of installed packages for every editable language matching
 * the Python spec, logs it at info level and passes it to RCL.Open with the editor. The report
 * nests a language header, then one header per environ, then one "id==version" line per package.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Eto.Drawing;
using Eto.Forms;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Registry;
using Rhino.UI;
using Rhino.Runtime.Code.Languages;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Logger;

namespace RhinoCodeEditor.Editor.Commands
{
  [CommandId("editor.listInstalledPythonPackages")]
  sealed class ListPythonPackages : WithInitCommand
  {
    public ListPythonPackages()
    {
      Title = "List Python Packages".Localize();
      Description = "List installed python packages".Localize();
    }

    public override void ExecuteWith(RCE rce)
    {
      var output = new StringBuilder();
      foreach (ILanguage language
        in RCE.EditableLanguages.WherePasses(LanguageSpec.Python))
      {
        output.AppendLine($"========> Installed packages: \"{language.Id}\"");
        // A language whose Environs is null contributes only its header line instead of throwing.
        foreach (var environ
          in language.Environs?.QueryEnvirons() ?? Enumerable.Empty<IEnviron>())
        {
          output.AppendLine($"=> Environ: \"{environ.Id}\"");
          foreach (var package in environ.QueryPackages())
          {
            // For example, a package with Id "numpy" and Version "1.26" gives the line
            // numpy==1.26.
            output.AppendLine(
              $"{package.Id}=={package.Version}"
              );
          }
        }
      }

      var message = output.ToString();

      RhinoCode.Logger.Info(message);
      RCL.Open(rce, message);
    }

    public override void UpdateState(RCE rce)
    {
      // Enablement is set outright from the Python3 spec. It ignores the base check, which is
      // never called here, and needs at least one editable language to match.
      Enabled = RCE.EditableLanguages.WherePasses(LanguageSpec.Python3).Any();
    }
  }
}
