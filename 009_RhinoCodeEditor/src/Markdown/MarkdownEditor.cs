/*
 * Gives Markdown code an Eto Panel editor that switches between a raw text area and a rendered
 * preview. MarkdownEditor creates a context only for Panel-compatible control types. The context
 * keeps the text area and the shared Code text in step in both directions: typing is reported
 * through ControlContentChanged, and changes to Code.Text flow back through SetText on the UI
 * thread. Edit and Preview swap Control.Content between the padded text container and the
 * renderer, and IsEditing records which one is shown.
 */
using Eto.Drawing;
using Eto.Forms;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Panels.Codes.Previews;
using RhinoCodeEditor.Extensions;

namespace RhinoCodeEditor.Markdown;

/// <summary>
/// Panel is its only context type, which matches the check in CreateContext.
/// </summary>
class MarkdownEditor: Rhino.Runtime.Code.Editing.Editor<MarkdownCode>
{
  public override EditorIdentity Id { get; } = new EditorIdentity("Markdown", "teltera.webview.eto");

  public override Type[] GetContextTypes()
  {
    return new[] {typeof(Panel)};
  }

  public override IEditContext<TControl> CreateContext<TControl>(MarkdownCode code, IEditorSupport support,
    EditContextOptions options, EditorTheme theme)
  {
    // The cast below holds only when TControl is Panel or a base of it; in any other case, or when
    // code is null, no context is made and null is returned.
    if (typeof(TControl).IsAssignableFrom(typeof(Panel)) && code is not null)
    {
      // The cast goes through object because the compiler cannot relate MarkdownEditorContext to
      // IEditContext<TControl> for an open TControl.
      return (IEditContext<TControl>) (object) new MarkdownEditorContext(Id, code, support, options, theme);
    }

    return null;
  }
}

sealed class MarkdownEditorContext: EditContext<Panel>, IEditContextPreview
{
  private readonly TextArea _editor;
  private readonly MarkdownPreview _renderer;

  public override EditorIdentity Id { get; }
  
  public override event EventHandler<EditorContextMenuEventArgs> ContextMenu;
  
  /// <summary>
  /// Wraps the text area with 5-pixel padding; Control swaps between this container and the
  /// renderer.
  /// </summary>
  private readonly Panel _container = new() {Padding = new Padding(5, 5)};

  public override Panel Control { get; } = new();
  
  /// <summary>
  /// True while the text area is shown, false while the rendered preview is shown.
  /// </summary>
  public bool IsEditing { get; private set; }
  
  public MarkdownEditorContext(EditorIdentity id, MarkdownCode code, IEditorSupport support, EditContextOptions options, EditorTheme theme) : base(code, support, options, theme)
  {
    Id = id;

    _editor = new PureTextArea
    {
      Text = code.Text
    };

    if (theme.Font.HasValue)
    {
      _editor.Font = theme.Font.Value.ToEtoFont();
    }

    _editor.MouseDown += OnMouseDown;

    _renderer = new MarkdownPreview();
    _renderer.UpdateStyle(theme.Appearance.GetValueOrDefault());
    // Rendered up front so the preview already holds content when it is the first view shown.
    _renderer.Render(Code.Text);
    _renderer.ContextMenu += OnRendererContextMenu;
    _renderer.OpenCode += OnRendererOpenCode;

    _editor.TextChanged += OnTextChanged;
    // Keeps the text area current when the code is changed from outside this context.
    Code.Text.Changed += OnCodeTextChanged;

    _container.Content = _editor;
    
    // An empty or null document opens straight into the text area, since it has nothing to
    // preview.
    IsEditing = string.IsNullOrEmpty(code.Text);

    if (IsEditing)
    {
      Control.Content = _container;
    }
    else
    {
      Control.Content = _renderer;
    }
  }

  public override void Find(CodeSearchCriteria criteria) { }

  public override void ClearFind() { }

  public override void Goto(TextPosition position) { }

  public override void SetText(string text)
  {
    // InvokeAsync queues the update on the UI thread, so this can be called from any thread.
    Application.Instance.InvokeAsync(() =>
    {
      // Saving the caret index and restoring it after the text is replaced keeps the cursor at the
      // same character offset.
      int position = _editor.CaretIndex;

      _editor.Text = Code.Text;
      _editor.CaretIndex = position;

      // Rendering is skipped while the preview is hidden; Preview renders fresh text when it is
      // shown again.
      if (_renderer.Visible)
      {
        _renderer.Render(text);
      }
    });
  }

  public override void SetReadOnly(bool readOnly) { }

  public override void SetFont(Rhino.Runtime.Code.Display.Font font) { }

  public override void SetMiniMap(bool minimap) { }

  public override void SetAppearance(Rhino.Runtime.Code.Display.Appearance appearance)
  {
    // Restyles and re-renders the preview on the UI thread; the text area is left as it is.
    Application.Instance.InvokeAsync(() =>
    {
      _renderer.UpdateStyle(appearance);
      _renderer.Render(Code.Text);
    });
  }

  public override void SetWhiteSpaces(bool whitespaces) { }

  public override void Break(int lineNumber) { }

  public override void BreakWithException(int lineNumber, string message, string description) { }

  public override void ClearBreak(int lineNumber) { }

  public override void ClearBreak() { }

  /// <summary>
  /// Shows the text area; does nothing when it is already shown.
  /// </summary>
  public void Edit()
  {
    if (IsEditing)
    {
      return;
    }
    
    Control.Content = _container;
    IsEditing = true;
  }

  public void Preview()
  {
    if (IsEditing)
    {
      // Needed because SetText does not render while the preview is hidden, so the preview could
      // otherwise show stale text.
      _renderer.Render(Code.Text);

      Control.Content = _renderer;
      IsEditing = false;
    }
  }

  private void OnCodeTextChanged(Rhino.Runtime.Code.Code _, Rhino.Runtime.Code.Code.TextChangedArgs __)
  {
    SetText(Code.Text);
  }

  private void OnTextChanged(object sender, EventArgs e)
  {
    // Every change reports the whole text area content, not just the edited part.
    ControlContentChanged(_editor.Text);
  }

  private void OnMouseDown(object sender, MouseEventArgs e)
  {
    // Only the alternate button is handled. The event is marked handled so the control does not
    // process it further, and an empty range at 0,0 is sent because no text position is worked
    // out.
    if (e.Buttons.HasFlag(MouseButtons.Alternate))
    {
      e.Handled = true;
      ContextMenu?.Invoke(this, new EditorContextMenuEventArgs(new TextRange(0, 0, 0, 0), 0, 0));
    }
  }

  private void OnRendererOpenCode(object sender, EditorContextOpenCodeArgs e)
  {
    OnOpenCode(e);
  }

  private void OnRendererContextMenu(object sender, EditorContextMenuEventArgs e)
  {
    // The renderer's menu request is re-raised with this context as the sender.
    ContextMenu?.Invoke(this, e);
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      // Removes the handlers attached in the constructor, so the shared Code no longer calls into
      // a disposed context.
      _editor.MouseDown -= OnMouseDown;
      _editor.TextChanged -= OnTextChanged;
      Code.Text.Changed -= OnCodeTextChanged;
    }
    
    base.Dispose(disposing);
  }
}
