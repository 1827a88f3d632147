// Stands in for the scripting runtime's code edit contexts: a language's own editor of one code in a control, with its search, breakpoint, folding and display members, and the form over a code editor control, which asks the language's support to complete, hover and diagnose.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Rhino.Runtime.Code.Text;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Editing
{
  public abstract class CodeEditContext<TControl, TCode> : IEditContext<TControl> where TCode : Code
  {
    public EditorIdentity Id { get; }
    public TCode Code { get; }
    public EditorOptions Options { get; }
    public EditorTheme Theme { get; }

    Code IEditContext<TControl>.Code => Code;
    public TControl Control => GetWidget();

    public event EventHandler<EditorContextMenuEventArgs> ContextMenu;
    public event EventHandler<EditorContextOpenCodeArgs> OpenCode;

    protected CodeEditContext(EditorIdentity id, TCode code, EditorOptions options, EditorTheme theme)
    {
      Id = id;
      Code = code;
      Options = options;
      Theme = theme;
    }

    public abstract TControl GetWidget();

    /// <summary>The code holds the text; the context's control follows the code.</summary>
    public void SetText(string text) => Code.Text.Set(text);

    public abstract Task Find(TextSearchCriteria criteria);
    public abstract Task ClearFind();
    public abstract Task GotoFind(TextPosition position);
    public abstract Task Goto(TextPosition position);
    public abstract Task<TextPosition> GetPosition();
    public abstract Task<string> GetSelected();
    public abstract Task TransformSelectedToCase(TextCasing casing);
    public abstract Task SetReadOnly(bool readOnly);
    public abstract Task Break(TextPosition position);
    public abstract Task BreakWithException(TextPosition position, string message, string description);
    public abstract Task ClearBreak(TextPosition position);
    public abstract Task ClearBreak();
    public abstract Task FoldAll();
    public abstract Task UnfoldAll();
    public abstract Task FoldLevel(int level);
    public abstract Task UnfoldLevel(int level);
    public abstract Task FoldRegions();
    public abstract Task UnfoldRegions();

    protected abstract Task SetFont(Display.Font font);
    protected abstract Task SetMiniMap(bool minimap);
    protected abstract Task SetAppearance(Display.Appearance appearance);
    protected abstract Task SetErrorColors();
    protected abstract Task SetLineNumbers(bool linenumbers);
    protected abstract Task SetWhiteSpaces(bool whitespaces);
    protected abstract Task SetWhiteSpaceIndents(bool whitespaceIndents);
    protected abstract Task SetWhiteSpaceIndentSize(int indentSize);
    protected abstract Task SetIndentationGuides(bool indentGuides);
    protected abstract SupportRequest CreateSupportRequest();

    protected void OnContextMenu(EditorContextMenuEventArgs args) => ContextMenu?.Invoke(this, args);

    protected void OnOpenCode(EditorContextOpenCodeArgs args) => OpenCode?.Invoke(this, args);

    protected virtual void Dispose(bool disposing) { }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}

namespace Rhino.Runtime.Code.Editing
{
  /// <summary>
  /// The edit context of a code in a code editor control: the operations of its two-argument form, with completion, hover
  /// and diagnosis asked of the code's language support.
  /// </summary>
  public abstract class CodeEditContext<TControl> : CodeEditContext<TControl, Code>
  {
    protected readonly EditorOptions m_options;
    protected readonly EditorTheme m_theme;
    protected readonly ISupport m_support;
    protected readonly bool m_hasSupport;

    public event EventHandler<EditorContextErrorExpandedArgs> ErrorExpanded;

    protected CodeEditContext(EditorIdentity id, Code code, EditorOptions options, EditorTheme theme) : base(id, code, options, theme)
    {
      m_options = options;
      m_theme = theme;
      m_support = code.Language.Support;
      m_hasSupport = m_support is not null;
    }

    protected abstract Task SetCompletion(bool completion);
    protected abstract Task CompleteOptionsChanged();

    /// <summary>The stand-in has no formatter of its own: the text stays as it is.</summary>
    protected virtual Task FormatAsync(Text.FormatOptions options, CancellationToken token) => Task.CompletedTask;

    /// <summary>Builds the code and sets what the build reports on its diagnostics.</summary>
    protected virtual Task DiagnoseAsync(DiagnoseOptions options, CancellationToken token) =>
      Task.Run(() => Code.Diagnostics.Set(Code.Diagnose(options)), token);

    protected Task<IEnumerable<CompletionInfo>> CompleteAsync(int position) =>
      Task.Run(() => m_support.Complete(CreateSupportRequest(), Code, position, m_options.CompleteOptions));

    /// <summary>The support offers no signatures here.</summary>
    protected Task<IEnumerable<SignatureInfo>> CompleteSignatureAsync(int position) => Task.FromResult(Enumerable.Empty<SignatureInfo>());

    protected Task<IEnumerable<HoverInfo>> HoverAsync(int position) =>
      Task.Run(() => m_support.Hover(CreateSupportRequest(), Code, position, new HoverOptions()));

    protected void OnErrorExpanded(EditorContextErrorExpandedArgs args) => ErrorExpanded?.Invoke(this, args);
  }
}
