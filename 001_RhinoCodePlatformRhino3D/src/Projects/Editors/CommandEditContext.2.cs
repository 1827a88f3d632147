/*
 * Writes the edited name and namespace text onto the command model, then signals that tags
 * changed.
 */
using Eto.Forms;
using RhinoCodeEditor.Controls;

namespace RhinoCodePlatform.Rhino3D.Projects.Editors
{
  class CommandEditContext : BaseEditContext<Rhino3DCommand>
  {
    public override void ApplyEdits()
    {
      Model.Name = m_name.Content.Text;
      Model.Namespace = m_namespace.Content.Text;
      OnTagsChanged();
    }

    class NameBox : ValidatedTextBox
    {
      /// <summary>
      /// Empty, so name input is never rejected.
      /// </summary>
      public override void Validate()
      {}
    }
  }
}
