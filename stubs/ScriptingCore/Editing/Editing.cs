// Stands in for the scripting runtime's editing layer: the editor a language offers, the edit context it opens on a code in a control, and its options and theme.
using System;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Editing
{
  [Flags]
  public enum EditorSupportCapabilities
  {
    None = 0,
  }

  public interface IEditorSupport
  {
    EditorSupportCapabilities Capabilities { get; }
  }

  public interface IEditorSupport<TCode> : IEditorSupport where TCode : Code { }

  public abstract class EditorSupport<TCode> : IEditorSupport<TCode> where TCode : Code
  {
    public abstract EditorSupportCapabilities Capabilities { get; }
  }

  public sealed class EditorIdentity
  {
    public string Name { get; }
    public string Id { get; }

    public EditorIdentity(string name, string id)
    {
      Name = name;
      Id = id;
    }

    public override string ToString() => $"{Name} ({Id})";
  }

  public sealed class EditContextOptions
  {
    public static EditContextOptions Default { get; } = new EditContextOptions();
  }

  public sealed class EditorTheme
  {
    public static EditorTheme Default { get; } = new EditorTheme();

    /// <summary>The code font; a monospaced one unless a theme sets another.</summary>
    public Display.Font? Font { get; set; } = new Display.Font("monospace", 12);
    public Display.Appearance? Appearance { get; set; }
  }

  public sealed class CodeSearchCriteria
  {
    public string Text { get; set; }
  }

  public sealed class EditorContextMenuEventArgs : EventArgs
  {
    public TextRange Range { get; }
    public int X { get; }
    public int Y { get; }

    public EditorContextMenuEventArgs(TextRange range, int x, int y)
    {
      Range = range;
      X = x;
      Y = y;
    }
  }

  /// <summary>A request from an edit context to open another code (a link in a preview).</summary>
  public sealed class EditorContextOpenCodeArgs : EventArgs
  {
    public Uri Uri { get; }
    /// <summary>The source a link in the editor asks to open as a new code, when it names one.</summary>
    public Execution.SourceCode Template { get; }

    public EditorContextOpenCodeArgs(Uri uri) { Uri = uri; }

    public EditorContextOpenCodeArgs(Execution.SourceCode template) : this(template.Uri) { Template = template; }
  }

  public interface IEditor<TCode> where TCode : Code
  {
    EditorIdentity Id { get; }
    Type[] GetContextTypes();
    IEditContext<TControl> CreateContext<TControl>(TCode code, IEditorSupport support, EditContextOptions options, EditorTheme theme);
  }

  public abstract class Editor<TCode> : IEditor<TCode> where TCode : Code
  {
    public abstract EditorIdentity Id { get; }
    public abstract Type[] GetContextTypes();
    public abstract IEditContext<TControl> CreateContext<TControl>(TCode code, IEditorSupport support, EditContextOptions options, EditorTheme theme);
  }

  public interface IEditContext<out TControl> : IDisposable
  {
    EditorIdentity Id { get; }
    Code Code { get; }
    TControl Control { get; }
    event EventHandler<EditorContextMenuEventArgs> ContextMenu;
    event EventHandler<EditorContextOpenCodeArgs> OpenCode;
    void SetText(string text);
  }

  /// <summary>An open editor of one code in a control; what the user types is set on the code's text.</summary>
  public abstract class EditContext<TControl> : IEditContext<TControl>
  {
    public abstract EditorIdentity Id { get; }
    public Code Code { get; }
    public IEditorSupport Support { get; }
    public EditContextOptions Options { get; }
    public EditorTheme Theme { get; }
    public abstract TControl Control { get; }

    public abstract event EventHandler<EditorContextMenuEventArgs> ContextMenu;
    public event EventHandler<EditorContextOpenCodeArgs> OpenCode;

    protected EditContext(Code code, IEditorSupport support, EditContextOptions options, EditorTheme theme)
    {
      Code = code;
      Support = support;
      Options = options;
      Theme = theme;
    }

    public abstract void Find(CodeSearchCriteria criteria);
    public abstract void ClearFind();
    public abstract void Goto(TextPosition position);
    public abstract void SetText(string text);
    public abstract void SetReadOnly(bool readOnly);
    public abstract void SetFont(Display.Font font);
    public abstract void SetMiniMap(bool minimap);
    public abstract void SetAppearance(Display.Appearance appearance);
    public abstract void SetWhiteSpaces(bool whitespaces);
    public abstract void Break(int lineNumber);
    public abstract void BreakWithException(int lineNumber, string message, string description);
    public abstract void ClearBreak(int lineNumber);
    public abstract void ClearBreak();

    /// <summary>The control's text changed: the code takes it, unless it already holds it.</summary>
    protected void ControlContentChanged(string text)
    {
      if (Code.Text.ToString() != text)
        Code.Text.Set(text);
    }

    protected void OnOpenCode(EditorContextOpenCodeArgs args) => OpenCode?.Invoke(this, args);

    protected virtual void Dispose(bool disposing) { }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
