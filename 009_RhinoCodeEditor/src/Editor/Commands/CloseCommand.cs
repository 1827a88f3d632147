/*
 * Editor command that closes the editor window, reported as disabled when the editor was launched
 * in embedded mode.
 */
using Eto.Drawing;
using Eto.Forms;

using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Registry;
using Rhino.UI;
using Rhino.Runtime.Code.Languages;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Logger;

namespace RhinoCodeEditor.Editor.Commands
{
  [CommandId("editor.closeEditor", setAccelerator: false)]
  sealed class CloseCommand : WithInitCommand
  {
    public CloseCommand()
    {
      Title = "Close Editor".Localize();
      Description = "Close editor".Localize();
    }

    public override void ExecuteWith(RCE rce)
    {
      rce.Close();
    }

    public override void UpdateState(RCE rce)
    {
      base.UpdateState(rce);

      // The &= keeps the base result, so the command is enabled only if the base check allowed it
      // and the editor is not embedded.
      Enabled &= ! rce.LaunchOptions.Embedded;
    }
  }
}
