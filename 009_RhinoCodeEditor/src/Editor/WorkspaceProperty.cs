using RhinoCodeEditor.Editor.Properties;

namespace RhinoCodeEditor.Editor;

/// <summary>
/// Base of the editor's options, state and style: each reads and writes one workspace.
/// </summary>
abstract class WorkspaceProperty<TScope, TChange> : BaseProperty<TScope, TChange>, IWorkspaceProperty<TScope, TChange>
  where TScope : Enum
  where TChange : IPropertyChange<TScope>
{
  protected readonly Workspace m_workspace;

  protected WorkspaceProperty(Workspace workspace)
  {
    m_workspace = workspace;
  }

  public virtual void ReturnWorkspace()
  {
  }

  /// <summary>
  /// Raises the change, then stores the workspace when this editor holds it open.
  /// </summary>
  protected void TriggerWorkspace()
  {
    Trigger();
    RCE.RefreshWorkspace(m_workspace.Id);
  }
}
