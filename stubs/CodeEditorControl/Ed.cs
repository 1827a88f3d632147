// Stands in for the web-view code editor control Ed.Eto.Ed: an Eto text area holding the code (in the legacy form as runs of read-only and editable lines) with its cursor, selection, breakpoints, error lines, diagnostics, find matches and completion list as state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CSharpCompletionProvider;
using Ed.Common;
using Eto.Forms;

namespace Ed.Eto
{
  public class Ed : TextArea
  {
    List<(bool readOnly, IList<string> lines)> m_parts = new List<(bool readOnly, IList<string> lines)>();
    Func<string, int, char, Task<List<string>>> m_getCompletions;
    Func<string, int, Task<(int, int, IList<(int, string, string, IList<(string, string)>)>)>> m_provideSignatureHelp;
    // the completion list of the text at a position, and the characters whose typing opens it
    Func<string, int, char, Task<List<string>>> m_complete;
    List<char> m_triggers = new List<char>();
    // the text as last told, to find what an edit put in
    string m_text = string.Empty;
    bool m_setting;
    EventHandler m_initialized;
    readonly SortedDictionary<int, bool> m_breakpoints = new SortedDictionary<int, bool>();

    public Ed(string language, string text, bool showLineNumbers, WrapMode wrapMode, bool readOnly, string theme, string options,
      bool folding, bool matchBrackets, bool minimap, string placeholder, bool debugging)
    {
      Language = language;
      WrapMode = wrapMode;
      m_parts.Add((readOnly, text.Split('\n').ToList()));
      SetText(text);
    }

    public Ed(EdOptions options)
    {
      Language = options.languageId;
      ReadOnly = options.readOnly;
      Theme = options.darkMode ? BuiltInTheme.Dark : BuiltInTheme.Light;
      InsertSpaces = options.replaceTabsWithSpaces;
      MinimapEnabled = options.minimapEnabled;
      VerticalScrollbarEnabled = options.verticalScrollbarEnabled;
      WordBasedAutoCompleteIsEnabled = options.wordBasedAutoCompleteIsEnabled;
      AutoCompleteIsEnabledWhenSignatureHelpWindowIsOpen = options.autoCompleteIsEnabledWhenSignatureHelpWindowIsOpen;
    }

    public string Language { get; }
    public WrapMode WrapMode { get; }
    public string FontFamily { get; set; }
    public double FontSize { get; set; }
    public BuiltInTheme Theme { get; set; }
    public bool InsertSpaces { get; set; }
    public int TabSize { get; set; } = 4;
    public bool LineNumbersEnabled { get; set; } = true;
    public bool WhitespaceVisible { get; set; }
    public bool MinimapEnabled { get; set; }
    public bool VerticalScrollbarEnabled { get; set; }
    public bool WordBasedAutoCompleteIsEnabled { get; set; }
    public bool AutoCompleteIsEnabledWhenSignatureHelpWindowIsOpen { get; set; }

    /// <summary>Completions show in the editor itself, not in windows of their own.</summary>
    public static bool UseExternalAC => false;

    /// <summary>A headless control is ready at once.</summary>
    public bool EditorIsInitialized => true;

    /// <summary>The line the debugger stopped on, if any.</summary>
    public int? BreakLine { get; private set; }
    /// <summary>The lines marked with an error message.</summary>
    public IDictionary<int, string> ErrorLines { get; } = new Dictionary<int, string>();
    public IList<(string Message, string Severity, int StartLine, int StartColumn, int EndLine, int EndColumn)> Diagnostics { get; } =
      new List<(string, string, int, int, int, int)>();
    public IList<Range<int>> FindMatches { get; private set; } = new List<Range<int>>();
    /// <summary>The completion list shown after the last trigger character typed.</summary>
    public Task<List<string>> CompletionList { get; private set; } = Task.FromResult(new List<string>());

    /// <summary>Raised for a handler as it is added, the control being ready at once.</summary>
    public event EventHandler EditorInitialized
    {
      add
      {
        m_initialized += value;
        value(this, EventArgs.Empty);
      }
      remove => m_initialized -= value;
    }

    public event EventHandler<ContentChangedEventArgs> ContentChanged;
    public event EventHandler<BreakpointsChangedEventArgs> BreakpointsChanged;
    public new event EventHandler<ContextMenuEventArgs> ContextMenu;
    public event EventHandler<ErrMsgClickedEventArgs> ErrMsgClicked;

    public void RegisterGetCompletionsAsync(Func<string, int, char, Task<List<string>>> getCompletions) => m_getCompletions = getCompletions;

    public void RegisterProvideSignatureHelpAsync(Func<string, int, Task<(int, int, IList<(int, string, string, IList<(string, string)>)>)>> provideSignatureHelp) =>
      m_provideSignatureHelp = provideSignatureHelp;

    public void RegisterProvideCompletionsAsync(Func<string, int, int, int, char, Task<List<CompletionItem>>> getItems,
      Func<string, int, CompletionItem, Task<CompletionItem>> resolve, List<char> triggers)
    {
      m_complete = async (text, position, trigger) =>
      {
        var (line, column) = PositionOf(position);
        return (await getItems(text, position, line, column, trigger)).Select(i => i.Label).ToList();
      };
      m_triggers = triggers ?? new List<char>();
    }

    public void RegisterProvideCompletionsWithExtWindowsAsync(Func<string, int, int, int, char, Task<List<CompletionItem>>> getItems,
      Func<string, int, CompletionItem, Task<CompletionItem>> resolve) => RegisterProvideCompletionsAsync(getItems, resolve, new List<char> { '.' });

    public void RegisterProvideCompletionsWithCompletionItemKindsAsync(Func<string, int, char, Task<List<(string, string)>>> getItems,
      Func<string, Task<(string, string)>> resolve, List<char> triggers)
    {
      m_complete = async (text, position, trigger) => (await getItems(text, position, trigger)).Select(i => i.Item1).ToList();
      m_triggers = triggers ?? new List<char>();
    }

    /// <summary>Signature help and hover show where a caret or mouse rests: nothing is shown here.</summary>
    public void RegisterProvideSignatureHelpAsync2(Func<string, int, Task<(int, int, IList<(int, string, string, IList<(string, string)>)>)>> provideSignatureHelp)
    {
    }

    public void RegisterProvideSignatureHelpWithExtWindowsAsync(Func<string, int, Task<(int, int, IList<(int, string, string, IList<(string, string)>)>)>> provideSignatureHelp)
    {
    }

    public void RegisterProvideHoverInfoAsync(Func<string, int, Task<List<string>>> provideHoverInfo)
    {
    }

    public Task SetLinesPartitionedByReadOnlyPropertyAsync(IEnumerable<(bool, IList<string>)> parts)
    {
      m_parts = parts.Select(p => (p.Item1, (IList<string>)p.Item2.ToList())).ToList();
      return SetTextAsync(string.Join("\n", m_parts.SelectMany(p => p.lines)));
    }

    public Task<IList<(bool readOnly, IList<string> lines)>> GetLinesPartitionedByReadOnlyPropertyAsync() =>
      Task.FromResult<IList<(bool readOnly, IList<string> lines)>>(m_parts.Select(p => (p.readOnly, (IList<string>)p.lines.ToList())).ToList());

    public Task<string> GetTextAsync() => Task.FromResult(Text);

    /// <summary>The text set from outside: the cursor goes to the start, and the content counts as changed.</summary>
    public Task SetTextAsync(string text)
    {
      SetText(text);
      ContentChanged?.Invoke(this, new ContentChangedEventArgs());
      return Task.CompletedTask;
    }

    void SetText(string text)
    {
      m_setting = true;
      Text = m_text = text ?? string.Empty;
      Selection = new Range<int>(0, -1);
      CaretIndex = 0;
      m_setting = false;
    }

    /// <summary>An edit in the control: the cursor goes after what it put in, and a trigger character typed opens the completion list.</summary>
    protected override void OnTextChanged(EventArgs e)
    {
      base.OnTextChanged(e);
      if (m_setting)
        return;
      var before = m_text;
      var text = m_text = Text ?? string.Empty;
      int start = 0, tail = 0;
      while (start < before.Length && start < text.Length && before[start] == text[start])
        start++;
      while (tail < before.Length - start && tail < text.Length - start && before[before.Length - 1 - tail] == text[text.Length - 1 - tail])
        tail++;
      int end = text.Length - tail;
      CaretIndex = end;
      ContentChanged?.Invoke(this, new ContentChangedEventArgs());
      if (end > start && m_complete != null && m_triggers.Contains(text[end - 1]))
        CompletionList = m_complete(text, end, text[end - 1]);
    }

    (int line, int column) PositionOf(int index)
    {
      var before = Text.Substring(0, Math.Min(Math.Max(index, 0), Text.Length));
      return (before.Count(c => c == '\n') + 1, before.Length - before.LastIndexOf('\n'));
    }

    int IndexOf(int line, int column)
    {
      var lines = Text.Split('\n');
      line = Math.Min(Math.Max(line, 1), lines.Length);
      return lines.Take(line - 1).Sum(l => l.Length + 1) + Math.Min(Math.Max(column, 1) - 1, lines[line - 1].Length);
    }

    string Selected() => Selection.Start >= 0 && Selection.End >= Selection.Start && Selection.End < Text.Length ? Text.Substring(Selection.Start, Selection.End - Selection.Start + 1) : string.Empty;

    public Task SetAndRevealCursorPositionAsync(int line, int column)
    {
      CaretIndex = IndexOf(line, column);
      return Task.CompletedTask;
    }

    public Task<(int, int)> GetCurrentPositionAsync() => Task.FromResult(PositionOf(CaretIndex));

    public Task<string> GetSelectedTextAsync() => Task.FromResult(Selected());

    /// <summary>The upper and lower case transforms of the selection; the other actions (folds) change only what is drawn.</summary>
    public Task TriggerActionAsync(string action)
    {
      var selection = Selection;
      var selected = Selected();
      var replaced = action == "editor.action.transformToUppercase" ? selected.ToUpperInvariant()
        : action == "editor.action.transformToLowercase" ? selected.ToLowerInvariant() : selected;
      if (replaced != selected)
      {
        Text = Text.Substring(0, selection.Start) + replaced + Text.Substring(selection.Start + selected.Length);
        Selection = selection;
      }
      return Task.CompletedTask;
    }

    /// <summary>A regular expression comes with its backslashes doubled (as a script string) and is read back.</summary>
    public Task FindMatchesAsync(string term, bool isRegex, bool matchCase, bool wholeWord)
    {
      var pattern = isRegex ? term.Replace(@"\\", @"\") : Regex.Escape(term);
      if (wholeWord)
        pattern = $@"\b{pattern}\b";
      FindMatches = Regex.Matches(Text, pattern, matchCase ? RegexOptions.None : RegexOptions.IgnoreCase).Cast<Match>()
        .Select(m => new Range<int>(m.Index, m.Index + m.Length - 1)).ToList();
      return Task.CompletedTask;
    }

    public Task ClearFindMatchesAsync()
    {
      FindMatches = new List<Range<int>>();
      return Task.CompletedTask;
    }

    public Task BreakOnLineAsync(int line)
    {
      BreakLine = line;
      return Task.CompletedTask;
    }

    public Task CancelBreakOnLineAsync()
    {
      BreakLine = null;
      return Task.CompletedTask;
    }

    public Task CancelBreakOnLineAsync(int line)
    {
      if (BreakLine == line)
        BreakLine = null;
      return Task.CompletedTask;
    }

    public Task ErrorOnLineAsync(int line, string message, int height, bool expanded)
    {
      ErrorLines[line] = message;
      return Task.CompletedTask;
    }

    public Task CancelErrorOnAllLinesAsync()
    {
      ErrorLines.Clear();
      return Task.CompletedTask;
    }

    public Task ClearDiagnosticsAsync()
    {
      Diagnostics.Clear();
      return Task.CompletedTask;
    }

    public Task AddDiagnosticsAsync<TSeverity>(List<(string, TSeverity, int, int, int, int)> diagnostics, bool show)
    {
      foreach (var (message, severity, startLine, startColumn, endLine, endColumn) in diagnostics)
        Diagnostics.Add((message, severity.ToString(), startLine, startColumn, endLine, endColumn));
      return Task.CompletedTask;
    }

    public Task<List<(int, bool)>> GetBreakpointsAsync() => Task.FromResult(m_breakpoints.Select(b => (b.Key, b.Value)).ToList());

    public Task SetBreakpointAsync(int line) => SetBreakpoint(line, true);

    public Task SetDisabledBreakpointAsync(int line) => SetBreakpoint(line, false);

    Task SetBreakpoint(int line, bool enabled)
    {
      m_breakpoints[line] = enabled;
      BreakpointsChanged?.Invoke(this, new BreakpointsChangedEventArgs());
      return Task.CompletedTask;
    }

    public Task ClearBreakpointAsync(int line)
    {
      m_breakpoints.Remove(line);
      BreakpointsChanged?.Invoke(this, new BreakpointsChangedEventArgs());
      return Task.CompletedTask;
    }

    /// <summary>Leading blanks of each line as spaces or tabs, as InsertSpaces says.</summary>
    public Task NormalizeIndentationAsync()
    {
      Text = Regex.Replace(Text, @"^[ \t]+", m =>
      {
        var width = m.Value.Sum(c => c == '\t' ? TabSize : 1);
        return InsertSpaces ? new string(' ', width) : new string('\t', width / TabSize) + new string(' ', width % TabSize);
      }, RegexOptions.Multiline);
      return Task.CompletedTask;
    }

    /// <summary>Folds, indentation guides and the developer tools only change what is drawn; nothing is drawn here.</summary>
    public Task FoldAllMarkerRegionsAsync() => Task.CompletedTask;

    public Task FoldLevel1Async() => Task.CompletedTask;

    public Task UnfoldAllAsync() => Task.CompletedTask;

    public Task SetIndentationGuidesVisibleAsync(bool visible) => Task.CompletedTask;

    public void ShowDevTools()
    {
    }
  }

  /// <summary>The options a code editor control starts with.</summary>
  public class EdOptions
  {
    public string languageId;
    public bool enableBreakpointSupport;
    public bool darkMode;
    public bool readOnly;
    public bool wordBasedAutoCompleteIsEnabled;
    public bool autoCompleteIsEnabledWhenSignatureHelpWindowIsOpen;
    public int verticalScrollbarWidth;
    public bool verticalScrollbarEnabled;
    public int horizontalScrollbarWidth;
    public bool horizontalScrollbarEnabled;
    public bool replaceTabsWithSpaces;
    public bool minimapEnabled;
  }

  public enum WrapMode
  {
    Off,
    Word,
  }

  public class ContentChangedEventArgs : EventArgs
  {
  }

  public class BreakpointsChangedEventArgs : EventArgs
  {
  }

  /// <summary>The text range and the point a context menu was asked at.</summary>
  public class ContextMenuEventArgs : EventArgs
  {
    public int StartLine { get; }
    public int StartCharacter { get; }
    public int EndLine { get; }
    public int EndCharacter { get; }
    public int X { get; }
    public int Y { get; }
  }

  /// <summary>The line and message of the error message clicked.</summary>
  public class ErrMsgClickedEventArgs : EventArgs
  {
    public (int, string) Info { get; }
  }
}

namespace Ed.Common
{
  public enum BuiltInTheme
  {
    Light,
    Dark,
  }
}
