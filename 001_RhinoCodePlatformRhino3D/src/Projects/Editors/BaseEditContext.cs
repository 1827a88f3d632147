/*
 * Provides an abstract editor context over one Rhino3D project and one code item of type TCode. It
 * passes both to the template base and keeps them in fields so derived editors can use them.
 */
using Eto.Forms;

using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Serialization;

using RhinoCodePlatform.Projects;

namespace RhinoCodePlatform.Rhino3D.Projects.Editors;

/// <summary>
/// Implements a base <see cref="RhinoCodePlatform.Projects.Rhino3DProject" /> edit context for <see cref="Rhino3DProjectCode" />.
/// </summary>
abstract class BaseEditContext<TCode> : TemplateEditContext<Control> where TCode : Rhino3DProjectCode
{
  protected readonly Rhino3DProject m_project;
  protected readonly TCode m_code;

  public BaseEditContext(EditorIdentity id, Rhino3DProject project, TCode code, EditorTheme theme) : base(id, project, code, theme)
  {
    m_project = project;
    m_code = code;
  }
}
