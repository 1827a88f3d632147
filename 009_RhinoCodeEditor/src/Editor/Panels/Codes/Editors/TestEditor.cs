/*
 * Provides a code editor for the Rhino code runtime whose editing context is an Eto Panel holding
 * an editable text area above a fixed-height, read-only log area. TestEditor accepts only control
 * types that a Panel can be assigned to, and builds a TestEditorContext for each non-null Code.
 * The context loads the Code's text, sends user edits back through ControlContentChanged and
 * applies outside text through SetText, using a shared flag so the two don't loop. Most editor
 * commands only append a line to the log area through Report, and many folding and display hooks
 * do nothing. Key, mouse and menu handlers query completions, toggle breakpoints and raise the
 * host's context menu.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using global::Eto.Drawing;
using global::Eto.Forms;
using RhinoCodeEditor.Controls;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Display;
using RhinoCodeEditor.Extensions;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Text;
using RhinoCodeEditor.Views;
using System;

namespace RhinoCodeEditor.Editor.Panels.Codes.Editors
{
  internal class TestEditor : Rhino.Runtime.Code.Editing.CodeEditor
  {
    public override bool CanEdit<TControl>()
    {
      // True when TControl is Panel itself or any base type or interface of Panel.
      return typeof(TControl).IsAssignableFrom(typeof(Panel));
    }

    public override Rhino.Runtime.Code.Editing.ICodeEditContext<TControl> Edit<TControl>(Rhino.Runtime.Code.Code code, Rhino.Runtime.Code.Editing.EditorOptions options, Rhino.Runtime.Code.Editing.EditorTheme theme)
    {
      if (typeof(TControl).IsAssignableFrom(typeof(Panel)) && code is not null)
        return (Rhino.Runtime.Code.Editing.ICodeEditContext<TControl>)(object)new TestEditorContext(this.Id, code, options, theme);
      // Unsupported control types and null code both yield null rather than throwing.
      return null;
    }

    /// <summary>
    /// Every context this editor creates is given this identity.
    /// </summary>
    public override Rhino.Runtime.Code.Editing.EditorIdentity Id { get; } = new("Test Editor", "teltera.test.eto");
  }

  internal sealed class TestEditorContext : Rhino.Runtime.Code.Editing.CodeEditContext<Panel>, IWebViewEditor
  {
    private readonly Drawable _container;
    private readonly TextArea _textArea;
    private readonly TextArea _messagesArea;
    private readonly ButtonMenuItem _toggleBreakpoint;
    private readonly ButtonMenuItem _openEditorContextMenu;
    private readonly ContextMenu _contextMenu;
    /// <summary>
    /// Cleared only while OnTextChanged pushes the user's text to the host, so any SetText call
    /// made during that push is ignored instead of rewriting the text area mid-edit.
    /// </summary>
    private bool _allowchange;
    /// <summary>
    /// Only flipped and logged by ToggleDevMode; nothing else reads it.
    /// </summary>
    private bool _devMode;

    public override Panel Control { get; }

    public TestEditorContext(Rhino.Runtime.Code.Editing.EditorIdentity id, Rhino.Runtime.Code.Code code, Rhino.Runtime.Code.Editing.EditorOptions options, Rhino.Runtime.Code.Editing.EditorTheme theme) : base(id, code, options, theme)
    {
      _toggleBreakpoint = new ButtonMenuItem
      {
        Text = "Toggle Breakpoint"
      };
      _openEditorContextMenu = new ButtonMenuItem
      {
        Text = "Open Editor Context Menu"
      };
      // Starts true so the host can set text before any user edit.
      _allowchange = true;
      _contextMenu = new ContextMenu
      {
        Items =
        {
          _toggleBreakpoint,
          new SeparatorMenuItem(),
          _openEditorContextMenu
        }
      };

      _textArea = new PureTextArea
      {
        Text = (string)code.Text
      };

      // Set theme font
      if (theme.Font.HasValue)
        this.SetFont(theme.Font.Value);

      // Created after the SetFont call above, so that call's Report finds _messagesArea still null
      // and its message is dropped.
      _messagesArea = new PureTextArea()
      {
        TextColor = Colors.DarkGray,
        ReadOnly = true,
        Height = 100
      };

      if (theme.Font.HasValue)
        _textArea.Font = theme.Font.Value.ToEtoFont();

      _container = new Drawable
      {
        Padding = new Padding(15, 10, 10, 10),
        Content = new TableLayout
        {
          Rows =
          {
            new TableRow
            {
              // ScaleHeight lets the code row take all spare height while the log row keeps its
              // fixed 100 pixels.
              Cells =
              {
                _textArea
              },
              ScaleHeight = true
            }
            ,_messagesArea
          }
        }
        , BackgroundColor = Colors.White
      };
      this.Control = _container;

      _container.Paint += OnContainerPaint;
      _container.GotFocus += OnContainerGotFocus;
      _textArea.TextChanged += OnTextChanged;
      _textArea.KeyUp += OnTextKeyUp;
      _textArea.MouseDown += OnTextMouseDown;
      _toggleBreakpoint.Click += OnToggleBreakPointClick;
      _openEditorContextMenu.Click += OnOpenEditorContextMenuClick;

      // Apply breakpoints to editor
      if (code.HasDebugControls)
        this.SetBreakpoints(code.DebugControls.Breakpoints);

      this.Report("+ initialized.");

      // Discarded because a constructor can't await; diagnostics start in the background and the
      // constructor returns right away.
      _ = this.DiagnoseAsync();
    }

    public override void Find(TextSearchCriteria criteria)
    {
      this.Report($"+ finding: {criteria}");
    }

    public override void ClearFind()
    {
      this.Report("- clear find");
    }

    public override void GotoFind(TextPosition position)
    {
      this.Goto(position);
    }

    public override void Goto(TextPosition position)
    {
      int index;
      // A line/column position that doesn't map to a character index in the code text is silently
      // ignored.
      if (!this.Code.Text.TryGetIndex(position, out index))
        return;

      this.Report($"+ going to {position}->{index}");
      _textArea.CaretIndex = index;
      // Focus is needed so the moved caret is visible and typing resumes there.
      _textArea.Focus();
    }


    public override string GetSelected()
    {
      this.Report("+ getting selection");
      return _textArea.SelectedText;
    }

    public override void TransformSelectedToCase(Rhino.Runtime.Code.Editing.TextCasing casing)
    {
    }

    public override TextPosition GetPosition()
    {
      this.Report("+ getting position");
      return new TextPosition(1, _textArea.CaretIndex);
    }

    public override void SetText(string text)
    {
      if (!_allowchange)
        return;

      this.Report("+ setting text...");
      // The caret offset is saved and restored so replacing the text doesn't leave the caret
      // wherever the assignment puts it.
      var index = _textArea.CaretIndex;
      _textArea.Text = text;
      _textArea.CaretIndex = index;
    }

    public override void SetReadOnly(bool readOnly)
    {
      this.Report($"+ setting readonly: {readOnly}");
      _textArea.ReadOnly = readOnly;
      // The background shows the disabled colour while read-only and white otherwise.
      _container.BackgroundColor = readOnly ? SystemColors.DisabledText : Colors.White;
    }

    public override void SetDiagnostics(IEnumerable<Diagnostic> diagnostics)
    {
      // The diagnostics are not drawn; only a log line is written, marshalled onto the UI thread
      // because it changes a control.
      Eto.Forms.Application.Instance.Invoke(() => 
      {
        this.Report($"+ updating diagnostics");
      });

    }

    public override void SetBreakpoints(IEnumerable<DebugBreakpoint> breakpoints)
    {
      // Breakpoints are not drawn either; this is also called from the constructor when the code
      // has debug controls.
      Eto.Forms.Application.Instance.Invoke(() => 
      {
        this.Report($"+ updating breakpoints");
      });
    }

    public override void Break(int lineNumber)
    {
      this.Report($"+ breaking on line: {lineNumber}");
    }

    public override void BreakWithException(int lineNumber, string message, string? description)
    {
      this.Report($"+ breaking on line: {lineNumber} with exception: {message} | {description}");
    }

    public override void ClearBreak(int lineNumber)
    {
      this.Report($"- clearing debug break on line: {lineNumber}");
    }

    public override void ClearBreak()
    {
      this.Report("- clearing debug breaks");
    }

    public override void FoldAll()
    {
    }

    public override void UnfoldAll()
    {
    }

    public override void FoldLevel(int level)
    {
    }

    public override void UnfoldLevel(int level)
    {
    }

    public override void FoldRegions()
    {
    }

    public override void UnfoldRegions()
    {
    }

    protected override void SetMiniMap(bool minimap)
    {
      this.Report($"+ setting minimap: {minimap}");
    }

    protected override void SetAppearance(Appearance appearance)
    {
      this.Report($"+ setting appearance: {appearance}");
    }

    protected override void SetFont(Rhino.Runtime.Code.Display.Font font)
    {
      this.Report($"+ setting font: {font.Family}:{font.Size}");
      _textArea.Font = font.ToEtoFont();
    }

    protected override void SetErrorColors()
    {
    }

    protected override void SetLineNumbers(bool linenumbers)
    {
    }

    protected override void SetWhiteSpaces(bool whitespaces)
    {
      this.Report($"+ setting whitespaces: {whitespaces}");
    }

    protected override void SetWhiteSpaceIndents(bool whitespaceIndents)
    {
    }

    protected override void SetWhiteSpaceIndentSize(int indentSize)
    {
    }

    protected override void SetIndentationGuides(bool indentGuides)
    {
    }

    protected override SupportRequest CreateSupportRequest()
    {
      // Runs on the UI thread so SynchronizationContext.Current is that thread's context; with no
      // context the request is SupportRequest.Empty.
      return Eto.Forms.Application.Instance.Invoke(() =>
      {
        return System.Threading.SynchronizationContext.Current is not null
        ? new SupportRequest(System.Threading.SynchronizationContext.Current)
        : SupportRequest.Empty;
      });
    }

    public void ToggleDevMode()
    {
      _devMode = !_devMode;
      var switchIcon = _devMode ? "+" : "-";
      this.Report($"{switchIcon} toggling devmode: {_devMode}");
    }

    private Task<List<CompletionInfo>> GetCodeCompletion(int position)
    {
      // Task.Run keeps the completion query off the UI thread; ToList collects the results before
      // they are handed back.
      return Task.Run(async () => (await this.CompleteAsync(position)).ToList());
    }

    /// <summary>
    /// async void because it is an event handler; the awaited completions resume on the calling
    /// context before being logged.
    /// </summary>
    private async void OnTextKeyUp(object? sender, KeyEventArgs e)
    {
      switch (e.Key)
      {
        // Releasing B or Y asks for completions at the caret offset and logs each completion's
        // text.
        case Keys.B:
        case Keys.Y:
          this.Report("+ getting autocompletion");
          {
            var completions = await this.GetCodeCompletion(_textArea.CaretIndex);
            foreach (var completion in completions)
            {
              this.Report($"{completion.Text}");
            }
          }
          this.Report("- done getting autocompletion");
          break;
      }
    }

    private void OnContainerPaint(object? sender, PaintEventArgs e)
    {
    }

    private void OnContainerGotFocus(object? sender, EventArgs e)
    {
      _textArea.Focus();
    }

    private void OnTextMouseDown(object? sender, MouseEventArgs e)
    {
      // A right (alternate) click shows this editor's own menu; Handled stops the default
      // text-area menu.
      if (e.Buttons.HasFlag(MouseButtons.Alternate))
      {
        e.Handled = true;
        _contextMenu.Show();
      }
    }

    private void OnTextChanged(object? sender, EventArgs e)
    {
      // The flag brackets the host call so any SetText it triggers is skipped, preventing the text
      // area from being reset while the user types.
      _allowchange = false;
      this.ControlContentChanged(_textArea.Text);
      _allowchange = true;
    }

    private void OnToggleBreakPointClick(object? sender, EventArgs e)
    {
      // Does nothing when the code has no debug controls or the caret offset can't be turned into
      // a position.
      var breakpoints = this.Code.DebugControls?.Breakpoints;
      if (breakpoints is not null && this.Code.Text.TryGetPosition(_textArea.CaretIndex, out var position))
      {
        this.Report($"+ toggling breakpoint at {position}");
        var breakpoint = new CodeReferenceBreakpoint(this.Code, position.FromLine(1), true);
        // Toggling relies on Contains matching this new instance to one already stored, so
        // CodeReferenceBreakpoint's equality decides whether it is added or removed.
        if (breakpoints.Contains(breakpoint))
          breakpoints.Remove(breakpoint);
        else
          breakpoints.Add(breakpoint);
      }
    }

    private void OnOpenEditorContextMenuClick(object? sender, EventArgs e)
    {
      // Raises the host's context-menu event with an empty range at 0, 0 rather than the caret or
      // mouse location.
      this.OnContextMenu(new Rhino.Runtime.Code.Editing.EditorContextMenuEventArgs(TextRange.Empty, 0, 0));
    }


    private void Report(string message)
    {
      // Guards calls made during construction before the log area exists, such as SetFont's.
      if (_messagesArea is null)
        return;

      // Each message becomes one line, and the log keeps growing for the life of the editor.
      _messagesArea.Text += message + Environment.NewLine;
    }
  }
}
