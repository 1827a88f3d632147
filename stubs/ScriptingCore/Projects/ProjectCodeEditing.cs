// Stands in for the scripting runtime's project code editing: it offers no editor of a code's template.
using System;
using Rhino.Runtime.Code.Editing;

namespace Rhino.Runtime.Code.Projects
{
  public static class ProjectCodeEditing
  {
    public static ITemplateEditContext Edit<TControl>(this ProjectCode code, IProject project, EditorTheme theme) =>
      throw new NotSupportedException($"{code} has no template editor");
  }
}
