/*
 * Registers Markdown as a language that builds no libraries and is edited only through an extended
 * editor. MarkdownCode returns an editor context only when the caller asks for a control that can
 * hold an Eto Panel. The context swaps one outer Panel between a padded plain TextArea and a
 * rendered preview. Edit and Preview switch between the two views, and IsEditing records which one
 * is shown. Typing is reported through ControlContentChanged. Changes to Code.Text come back
 * through OnCodeTextChanged into SetText, which refreshes the TextArea on the UI thread. Search,
 * folding and debugging hooks do nothing.
 */
using System;
using System.Threading;
using RhinoCodeEditor.Controls;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Text;
using RhinoCodeEditor.Extensions;

namespace RhinoCodePlatform.Rhino3D.Languages;

/// <summary>
/// Markdown language, edited as text and shown as a rendered preview.
/// </summary>
sealed class Markdown : Language<MarkdownCode>
{
  public override MarkdownCode CreateCode()
  {
    return new MarkdownCode(this);
  }

  /// <summary>
  /// The library spec is the language identity itself.
  /// </summary>
  public override LanguageSpec LibrarySpec => Id;

  /// <summary>
  /// Markdown cannot create libraries, either from a URI or from a name.
  /// </summary>
  public override LanguageLibrary CreateLibrary(Uri uri)
  {
    throw new NotSupportedException();
  }

  public override LanguageSourceLibrary CreateLibrary(string name)
  {
    throw new NotSupportedException();
  }

  public override LanguageIdentity Id { get; } = new LanguageIdentity("Markdown", "teltera.markdig.markdown", new Version(0, 30, 4));

  /// <summary>
  /// No language features are declared; the only capability is editing with the extended editor
  /// kind.
  /// </summary>
  public override LanguageCapabilities Capabilities { get; } = LanguageCapabilities.None.EditableWith(EditorKind.Extended);

  /// <summary>
  /// Maps the md extension to LanguageSpec.Markdown, both for file URIs and for titles.
  /// </summary>
  public override ILanguageSpecifier[] LanguageSpecifiers { get; } =
  [
    new UriExtensionLanguageSpecifier("Markdown (*.md)", "md", LanguageSpec.Markdown),
    new TitleExtensionLanguageSpecifier("md", LanguageSpec.Markdown),
  ];

  public override ISupport Support { get; } = new MarkdownEditorSupport();

  /// <summary>
  /// Support implementation for the Markdown language.
  /// </summary>
  sealed class MarkdownEditorSupport : LanguageSupport<MarkdownCode>
  {
    public override SupportCapabilities Capabilities { get; } = SupportCapabilities.None;
  }

}

sealed class MarkdownCode : PlainText
{
  public MarkdownCode(ILanguage lang)
  : base(lang)
  {
  }

  public override ICodeEditContext<TControl> Edit<TControl>(EditorOptions options, EditorTheme theme)
  {
    // This passes when TControl is Panel or one of its base types. Any other control type gets
    // null, so no editor is offered. The double cast through object is needed because the compiler
    // cannot convert the concrete context to the open generic interface.
    if (typeof(TControl).IsAssignableFrom(typeof(Eto.Forms.Panel)))
      return (ICodeEditContext<TControl>)(object)new MarkdownEditContext(this, options, theme);

    return null;
  }
}

internal sealed class MarkdownEditContext : CodeEditContext<Eto.Forms.Panel, MarkdownCode>,
  IEditContextPreview
{
  /// <summary>
  /// Holds the TextArea with 5-unit padding. It is shown in edit mode, while the renderer is placed
  /// directly into Control for preview.
  /// </summary>
  readonly Eto.Forms.Panel _container = new Eto.Forms.Panel()
  {
    Padding = new Eto.Drawing.Padding(5, 5)
  };
  readonly Eto.Forms.TextArea _editor;
  readonly MarkdownPreview _renderer;

  private static readonly Rhino.Runtime.Code.Editing.EditorIdentity s_editorId = new("Markdown", "teltera.webview.eto");

  /// <summary>
  /// The outer panel handed to the host. Only its Content changes when switching views.
  /// </summary>
  public override Eto.Forms.Panel Control { get; } = new Eto.Forms.Panel();
  
  public MarkdownEditContext(MarkdownCode code, EditorOptions options, EditorTheme theme)
    : base(s_editorId, code, options, theme)
  {
    _editor = new PureTextArea
    {
      Text = code.Text
    };
    // The editor keeps its default font when the theme gives none.
    if (theme.Font is not null)
      _editor.Font = theme.Font.Value.ToEtoFont();

    // Right clicks on the text area are turned into the editor context menu; see OnMouseDown.
    _editor.MouseDown += OnMouseDown;


    _renderer = new MarkdownPreview();

    _renderer.UpdateStyle(theme.Appearance.GetValueOrDefault());
    // The initial text is rendered up front so the preview has content if it is the first view
    // shown.
    _renderer.Render(Code.Text);
    _renderer.ContextMenu += OnRendererContextMenu;
    _renderer.OpenCode += OnRendererOpenCode;

    _editor.TextChanged += OnTextChanged;
    Code.Text.Changed += OnCodeTextChanged;

    _container.Content = _editor;

    // Empty text opens straight into editing, because an empty preview would show nothing to click
    // on. Any other text opens in preview.
    IsEditing = string.IsNullOrEmpty(code.Text);

    if (IsEditing)
      Control.Content = _container;
    else
      Control.Content = _renderer;
  }

  /// <summary>
  /// Gets a value indicating whether this preview is being edited or shown.
  /// </summary>
  public bool IsEditing
  {
    get;
    private set;
  }

  #region ICodeEditContext implementation

  public override void Find(TextSearchCriteria criteria)
  {
  }

  public override void ClearFind()
  {
  }

  /// <summary>
  /// Goto does nothing, so navigating to a search hit has no effect.
  /// </summary>
  public override void GotoFind(TextPosition position)
  {
    Goto(position);
  }

  public override void Goto(TextPosition position)
  {
  }

  public override TextPosition GetPosition()
  {
    return new TextPosition(1, _editor.CaretIndex);
  }

  public override string GetSelected()
  {
    return _editor.SelectedText;
  }

  public override void TransformSelectedToCase(TextCasing casing)
  {
  }

  public override void SetText(string text)
  {
    // Runs later on the UI thread, so it can be called from any thread. The caret offset is saved
    // and put back so that reloading the text does not move the caret to the start.
    Eto.Forms.Application.Instance.InvokeAsync(() =>
    {
      var index = _editor.CaretIndex;
      _editor.Text = Code.Text;
      _editor.CaretIndex = index;

      // A hidden preview is not re-rendered here; Preview renders the current text when it is
      // shown.
      if (_renderer.Visible)
        _renderer.Render(text);
    });
  }

  public override void SetReadOnly(bool readOnly)
  {
  }

  public override void SetDiagnostics(DiagnosticCollection diagnostics)
  {
    // markdown has no diagnostics
  }

  public override void SetBreakpoints(DebugBreakpointCollection breakpoints)
  {
    // markdown has no breakpoints
  }

  public override void Break(int lineNumber)
  {
  }

  public override void BreakWithException(int lineNumber, string message, string description)
  {
  }

  public override void ClearBreak(int lineNumber)
  {
  }

  public override void ClearBreak()
  {
  }

  public override void FoldAll()
  {
    // markdown has no folding
  }

  public override void UnfoldAll()
  {
    // markdown has no folding
  }

  public override void FoldLevel(int level)
  {
    // markdown has no folding
  }

  public override void UnfoldLevel(int level)
  {
    // markdown has no folding
  }

  public override void FoldRegions()
  {
    // markdown has no folding
  }

  public override void UnfoldRegions()
  {
    // markdown has no folding
  }

  #endregion

  #region IEditContextPreview Members

  public void Edit()
  {
    // Calling Edit again while already editing does nothing.
    if (IsEditing)
      return;

    Control.Content = _container;
    IsEditing = true;
  }

  public void Preview()
  {
    if (!IsEditing)
      return;

    // Re-renders before showing the preview, so edits made since the last render appear.
    _renderer.Render(Code.Text);

    Control.Content = _renderer;
    IsEditing = false;
  }

  #endregion IEditContextPreview Members

  #region Theme and Language features

  protected override void SetFont(Rhino.Runtime.Code.Display.Font font)
  {
  }

  protected override void SetMiniMap(bool minimap)
  {
    // markdown has no minimap
  }

  protected override void SetAppearance(Appearance appearance)
  {
    // Restyling alone would keep the old HTML, so the text is rendered again after the style
    // changes, on the UI thread.
    Eto.Forms.Application.Instance.InvokeAsync(() =>
    {
      _renderer.UpdateStyle(appearance);
      _renderer.Render(Code.Text);
    });
  }

  protected override void SetErrorColors()
  {
    // markdown has no error colors
  }

  protected override void SetLineNumbers(bool linenumbers)
  {
    // markdown has no linenumbers
  }

  protected override void SetWhiteSpaces(bool whitespaces)
  {
    // markdown has no whitespaces
  }

  protected override void SetWhiteSpaceIndents(bool whitespaceIndents)
  {
    // markdown has no whitespaceIndents
  }

  protected override void SetWhiteSpaceIndentSize(int indentSize)
  {
    // markdown has no whitespaceIndentSize
  }

  protected override SupportRequest CreateSupportRequest()
  {
    // Invoke runs synchronously on the UI thread, so the captured SynchronizationContext is the UI
    // thread's own. Without one, SupportRequest.Empty is returned.
    return Eto.Forms.Application.Instance.Invoke(() =>
    {
      return SynchronizationContext.Current != null ?
        new SupportRequest(SynchronizationContext.Current) :
        SupportRequest.Empty;
    });
  }

  private void OnCodeTextChanged(Rhino.Runtime.Code.Code _1, Rhino.Runtime.Code.Code.TextChangedArgs _2)
  {
    // Sends any change to the code's text, including ones made outside this editor, through
    // SetText.
    SetText(Code.Text);
  }

  #endregion Theme and Language features

  private void OnTextChanged(object sender, EventArgs e)
  {
    // Hands the typed text back to the base context so it can update the code.
    ControlContentChanged(_editor.Text);
  }

  private void OnMouseDown(object sender, Eto.Forms.MouseEventArgs e)
  {
    // A right click is marked handled to suppress the text area's own menu. The editor menu is
    // then raised with an empty range at position 0,0.
    if (e.Buttons.HasFlag(Eto.Forms.MouseButtons.Alternate))
    {
      e.Handled = true;
      OnContextMenu(new EditorContextMenuEventArgs(TextRange.Empty, 0, 0));
    }
  }

  private void OnRendererOpenCode(EditorContextOpenCodeArgs e)
  {
    OnOpenCode(e);
  }

  private void OnRendererContextMenu(EditorContextMenuEventArgs e)
  {
    OnContextMenu(e);
  }

  protected override void Dispose(bool disposing)
  {
    // Removes every handler added in the constructor. Otherwise the Code.Text.Changed subscription
    // would keep this context referenced and still calling SetText after disposal.
    if (disposing)
    {
      _editor.MouseDown -= OnMouseDown;
      _editor.TextChanged -= OnTextChanged;
      _renderer.ContextMenu -= OnRendererContextMenu;
      _renderer.OpenCode -= OnRendererOpenCode;
      Code.Text.Changed -= OnCodeTextChanged;
    }

    base.Dispose(disposing);
  }
}
