// Stands in for the scripting runtime's template edit context: the edit of a library's code in a widget, whose result tells whether it can be applied.
using System;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Editing
{
  public abstract class TemplateEditContext<TWidget> : ITemplateEditContext
  {
    public EditorIdentity Id { get; }
    public ILibrary Library { get; }
    public ICode Template { get; }
    public EditorTheme Theme { get; }

    /// <summary>No title of its own: the editor names the edit after the code.</summary>
    public virtual string Title => null;

    public Result Result { get; protected set; } = Result.Ok;

    public event Action<IValidatedContext> Edited;

    protected TemplateEditContext(EditorIdentity id, ILibrary library, ICode template, EditorTheme theme)
    {
      Id = id;
      Library = library;
      Template = template;
      Theme = theme;
    }

    public abstract TWidget GetWidget();

    TW ITemplateEditContext.GetWidget<TW>() =>
      GetWidget() is TW widget ? widget : throw new InvalidCastException($"{Id} edits in a {typeof(TWidget).Name}, not a {typeof(TW).Name}");

    public abstract void ApplyEdits();

    protected void OnEdited() => Edited?.Invoke(this);

    protected virtual void Dispose(bool disposing) { }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
