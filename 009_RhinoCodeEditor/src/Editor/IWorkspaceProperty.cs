/*
 * Editor property tied to a workspace, adding a ReturnWorkspace call.
 */
using System.ComponentModel;

namespace RhinoCodeEditor.Editor;

interface IWorkspaceProperty<TScope, TChange> : IProperty<TScope, TChange> where TScope : Enum where TChange : IPropertyChange<TScope>
{
  void ReturnWorkspace();
}
