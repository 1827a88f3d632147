/*
 * Base options dialog holding OK, Cancel and restore-defaults buttons. Subclasses implement the
 * asynchronous update and reset of their options against an RCE.
 */
using Rhino.Runtime.Code.Languages;

namespace RhinoCodeEditor.Editor.Dialogs;

abstract partial class BaseOptionsDialog : BaseRCEDialog
{
  protected readonly Button m_okbutton;
  protected readonly Button m_cancelbutton;
  protected readonly Button m_restoreDefaultsbutton;

  protected abstract Task UpdateOptions(RCE rce);
  protected abstract Task ResetOptions(RCE rce);
}
