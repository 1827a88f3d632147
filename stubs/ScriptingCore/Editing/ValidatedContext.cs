// Stands in for the scripting runtime's validated edit contexts: an edit whose result says whether it can be applied, and the edit of a project code's template.
using System;

namespace Rhino.Runtime.Code.Editing
{
  public interface IValidatedContext
  {
    /// <summary>Whether the edit as it stands can be applied, with the reason when it can not.</summary>
    Result Result { get; }

    event Action<IValidatedContext> Edited;
  }

  public interface ITemplateEditContext : IValidatedContext, IDisposable
  {
    string Title { get; }
    /// <summary>The code whose template is edited.</summary>
    ICode Template { get; }
    TWidget GetWidget<TWidget>();
    void ApplyEdits();
  }
}
