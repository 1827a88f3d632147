/*
 * Connects a Monaco-based web editor widget to a Rhino script Code object. It keeps text,
 * breakpoints and diagnostics in step in both directions and carries out the base editor-context
 * commands: navigation, find, folding, formatting and appearance. Each command first awaits Yield,
 * which holds the call until the widget finishes initializing and turns it into a no-op if
 * initialization failed or the context was disposed. Edits flow from editor to code through the
 * widget's change events, and from code to editor through Code events marshalled to the UI thread.
 * Four skip counters swallow the echo that each side's own write produces. Completion, hover and
 * signature help come either from the language support or, for C#, from a local CompletionProvider
 * fed with assembly references.
 */
using CSharpCompletionProvider;
using Eto.Forms;
using Ed.Common;
using Ed.Eto;
using Rhino;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Text;
using Rhino.Runtime.Code.Values;
using Rhino.UI;
using Font = Rhino.Runtime.Code.Display.Font;

namespace RhinoCodeEditor.Editor.Panels.Codes.Editors;

sealed class MonacoEditContext : CodeEditContext<Ed.Eto.Ed>, IWebViewEditor
{
  /// <summary>
  /// The hosted widget, created once in the constructor and disposed only by DisposeAsync.
  /// </summary>
  readonly Ed.Eto.Ed _monaco;
  /// <summary>
  /// Local C# completion engine, created by BeginCompletions only when the language support offers
  /// neither completion nor hover; it is null otherwise and after disposal.
  /// </summary>
  CompletionProvider _csCompletionProvider;

  /// <summary>
  /// Delegates handed to the widget for C# completion. SetCompletion treats a non-null
  /// _getCompletionItems as meaning local completions are active.
  /// </summary>
  Func<string, int, int, int, char, Task<List<CompletionItem>>> _getCompletionItems;
  Func<string, int, CompletionItem, Task<CompletionItem>> _resolveCompletionItem;
  Func<string, int, Task<List<string>>> _provideHoverInfo;
  Func<string, int, Task<(int, int, IList<(int, string, string, IList<(string, string)>)>)>> _provideSignatureHelp;

  /// <summary>
  /// Kept separately from the widget so UpdateCodeText can refuse to copy editor text into the code
  /// even before the widget is ready.
  /// </summary>
  bool _isReadonly;

  /// <summary>
  /// Echo counters: each counts writes this class made itself, so the matching change handler skips
  /// that many events instead of copying the change straight back.
  /// </summary>
  int _skipPullTextFromCode;
  int _skipPullBreakpointsFromCode;
  int _skipPushTextToCode;
  int _skipPushBreakpointsToCode;

  /// <summary>
  /// Tri-state readiness: null until initialization finishes, then true on success, or false on
  /// failure or disposal.
  /// </summary>
  bool? _isReady;

  public MonacoEditContext(EditorIdentity id, Code code, EditorOptions options, EditorTheme theme) :
    base(id, code, options, theme)
  {
    // Builds the initial widget options. Read-only follows the code's storage, the completion
    // flags default to true when unset, and the minimap starts off.
    _monaco = new Ed.Eto.Ed(new EdOptions
    {
      languageId = Code.Language.Id.Taxon.Family,
      enableBreakpointSupport = code.Language.Capabilities.CanTrace,
      darkMode = theme.Appearance == Appearance.Dark,
      readOnly = code.HasStorage && code.Storage.IsReadOnly,
      wordBasedAutoCompleteIsEnabled = options.CompleteOptions.WordBased ?? true,
      autoCompleteIsEnabledWhenSignatureHelpWindowIsOpen = options.CompleteOptions.Nested ?? true,
      verticalScrollbarWidth = 8,
      verticalScrollbarEnabled = true,
      horizontalScrollbarWidth = 8,
      horizontalScrollbarEnabled = true,
      replaceTabsWithSpaces = options.WhiteSpaceIndent ?? true,
      minimapEnabled = false
    });

    // Most setup is deferred to OnEditorInitialized, because the widget cannot take commands until
    // its page has loaded.
    _monaco.EditorInitialized += OnEditorInitialized;
  }

  /// <summary>
  /// One token source per sync direction and kind, so a new text or breakpoint sync gets its own
  /// token and a stale one can stop before writing.
  /// </summary>
  readonly AutoTokenSource _pullTextTask = new();
  readonly AutoTokenSource _pullBreakpointTask = new();
  readonly AutoTokenSource _pushTextTask = new();
  readonly AutoTokenSource _pushBreakpointTask = new();



  /// <summary>
  /// Completed once by OnEditorInitialized with the readiness result, which releases every Yield
  /// call made before that point.
  /// </summary>
  readonly TaskCompletionSource<bool> _isInitd = new();

  public override Ed.Eto.Ed GetWidget() => _monaco;

  public override async Task Goto(TextPosition position)
  {
    if (await Yield())
    {
      await _monaco.SetAndRevealCursorPositionAsync(position.LineNumber, position.ColumnNumber);
    }
  }

  public override async Task<TextPosition> GetPosition()
  {
    // Returns TextPosition.None when the widget never became ready.
    var pos = TextPosition.None;
    if (await Yield())
    {
      (int ln, int cl) = await _monaco.GetCurrentPositionAsync();
      pos = new TextPosition(ln, cl);
    }
    return pos;
  }

  public override async Task<string> GetSelected()
  {
    var selected = string.Empty;
    if (await Yield())
    {
      selected = await _monaco.GetSelectedTextAsync();
    }
    return selected;
  }

  public override async Task TransformSelectedToCase(TextCasing casing)
  {
    if (await Yield())
    {
      string action = null;
      // Maps each casing to the widget's built-in transform action. Any other value leaves action
      // null, and nothing is triggered.
      switch (casing)
      {
        case TextCasing.Upper: action = "editor.action.transformToUppercase"; break;
        case TextCasing.Lower: action = "editor.action.transformToLowercase"; break;
        case TextCasing.Title: action = "editor.action.transformToTitlecase"; break;
        case TextCasing.Snake: action = "editor.action.transformToSnakecase"; break;
        case TextCasing.Camel: action = "editor.action.transformToCamelcase"; break;
        case TextCasing.Kebab: action = "editor.action.transformToKebabcase"; break;
      }
      if (!string.IsNullOrEmpty(action)) await _monaco.TriggerActionAsync(action);
    }
  }

  public override async Task Find(TextSearchCriteria criteria)
  {
    if (await Yield())
    {
      var term = criteria.SearchTerm;
      if (criteria.IsRegex)
      {
        // For regex searches every backslash is doubled before being passed on, so a term such as
        // \d reaches the widget as \\d.
        term = term.Replace(@"\", @"\\");
      }
      await _monaco.FindMatchesAsync(term, criteria.IsRegex, criteria.IsCaseSensitive, false);
    }
  }

  public override async Task GotoFind(TextPosition position)
  {
    if (await Yield())
    {
      await _monaco.SetAndRevealCursorPositionAsync(position.LineNumber, position.ColumnNumber);
    }
  }

  public override async Task ClearFind()
  {
    if (await Yield())
    {
      await _monaco.ClearFindMatchesAsync();
    }
  }

  public override async Task SetReadOnly(bool readOnly)
  {
    _isReadonly = readOnly;
    if (await Yield())
      _monaco.ReadOnly = readOnly;
  }

  public override async Task Break(TextPosition position)
  {
    if (await Yield())
    {
      // Clears any current break-line highlight first, so only the newest break position stays
      // marked.
      await _monaco.CancelBreakOnLineAsync();
      await _monaco.BreakOnLineAsync(position.LineNumber);
    }
  }

  public override async Task BreakWithException(TextPosition position, string message, string description)
  {
    if (await Yield())
    {
      await _monaco.CancelBreakOnLineAsync();
      // Shows the exception message as an error marker on the line; the description argument is
      // not used here.
      await _monaco.ErrorOnLineAsync(position.LineNumber, message, 64, true);
    }
  }

  public override async Task ClearBreak(TextPosition position)
  {
    if (await Yield())
      await _monaco.CancelBreakOnLineAsync(position.LineNumber);
  }

  public override async Task ClearBreak()
  {
    if (await Yield())
      await _monaco.CancelBreakOnLineAsync();
  }

  public override async Task FoldAll()
  {
    if (await Yield()) await _monaco.FoldLevel1Async();
  }

  public override async Task UnfoldAll()
  {
    if (await Yield()) await _monaco.UnfoldAllAsync();
  }

  public override async Task FoldLevel(int level)
  {
    // Only level 1 has a widget operation; any other level does nothing.
    if (await Yield() && level == 1)
      await _monaco.FoldLevel1Async();
  }

  public override async Task UnfoldLevel(int level)
  {
    if (await Yield()) await _monaco.UnfoldAllAsync();
  }

  public override async Task FoldRegions()
  {
    if (await Yield()) await _monaco.TriggerActionAsync("editor.foldAllMarkerRegions");
  }

  public override async Task UnfoldRegions()
  {
    if (await Yield()) await _monaco.TriggerActionAsync("editor.unfoldAllMarkerRegions");
  }

  protected override async Task FormatAsync(FormatOptions options, CancellationToken token)
  {
    if (await Yield())
    {
      // Two probe values, one per indent style, used to test whether the requested options ask for
      // a specific indentation style.
      var spaces = new FormatOptions { IndentWithSpaces = true };
      var tabs = new FormatOptions { IndentWithSpaces = false };

      // When an indent style is requested, the widget's insert-spaces setting follows it and the
      // existing indentation is rewritten. All other formatting goes to the base implementation.
      if ((options & spaces) == spaces || (options & tabs) == tabs)
      {
        _monaco.InsertSpaces = options.IndentWithSpaces!.Value;
        await _monaco.NormalizeIndentationAsync();
      }
      else
      {
        await base.FormatAsync(options, token);
      }
    }
  }

  protected override async Task DiagnoseAsync(DiagnoseOptions options, CancellationToken token)
  {
    if (await Yield())
    {
      // Started without awaiting, so package references for C# completion are refreshed alongside
      // the base diagnosis.
      UpdatePackageReferencesAsync();
      await base.DiagnoseAsync(options, token);
    }
  }

  protected override async Task SetAppearance(Appearance appearance)
  {
    if (await Yield())
    {
      var theme = appearance == Appearance.Dark ? BuiltInTheme.Dark : BuiltInTheme.Light;
      // The widget is only touched on an actual theme change, and then every error-on-line marker
      // is removed as well.
      if (_monaco.Theme != theme)
      {
        _monaco.Theme = theme;
        await _monaco.CancelErrorOnAllLinesAsync();
      }
    }
  }

  protected override async Task SetFont(Font font)
  {
    if (await Yield())
    {
      _monaco.FontFamily = GetFontFamily(font);
      // The widget takes an Int16 font size, so fractional sizes are rounded by Convert.ToInt16,
      // for example 10.5 to 10 and 11.5 to 12.
      _monaco.FontSize = Convert.ToInt16(font.Size);
    }
  }

  protected override Task SetErrorColors()
  {
    return Task.CompletedTask;
  }

  protected override async Task SetLineNumbers(bool linenumbers)
  {
    if (await Yield()) _monaco.LineNumbersEnabled = linenumbers;
  }

  protected override async Task SetWhiteSpaces(bool whitespaces)
  {
    if (await Yield()) _monaco.WhitespaceVisible = whitespaces;
  }

  protected override async Task SetWhiteSpaceIndents(bool whitespaceIndents)
  {
    if (await Yield()) _monaco.InsertSpaces = whitespaceIndents;
  }

  protected override async Task SetWhiteSpaceIndentSize(int indentSize)
  {
    if (await Yield()) _monaco.TabSize = indentSize;
  }

  protected override async Task SetMiniMap(bool minimap)
  {
    if (await Yield())
    {
      // The vertical scrollbar is hidden whenever the minimap is shown, and shown again when the
      // minimap is turned off.
      _monaco.MinimapEnabled = minimap;
      _monaco.VerticalScrollbarEnabled = !minimap;
    }
  }

  protected override async Task SetIndentationGuides(bool indentGuides)
  {
    if (await Yield())
    {
      await _monaco.SetIndentationGuidesVisibleAsync(indentGuides);
    }
  }

  protected override async Task SetCompletion(bool completion)
  {
    // Only C# code is affected. Completions are started if missing or ended if present, so
    // repeated calls with the same value change nothing.
    if (LanguageSpec.CSharp.Matches(Code.Language.Id) && await Yield())
    {
      var hasCompletions = _getCompletionItems is not null;
      if (completion)
      {
        if (!hasCompletions)
        {
          BeginCompletions();
        }
      }
      else if (hasCompletions)
      {
        EndCompletions();
      }
    }
  }

  protected override async Task CompleteOptionsChanged()
  {
    if (await Yield())
    {
      _monaco.WordBasedAutoCompleteIsEnabled = m_options.CompleteOptions.WordBased ?? true;
      _monaco.AutoCompleteIsEnabledWhenSignatureHelpWindowIsOpen = m_options.CompleteOptions.Nested ?? true;

      var provider = _csCompletionProvider;
      // Read into a local so a provider cleared concurrently by DisposeAsync is not dereferenced
      // after the null check.
      if (provider is not null)
        provider.ReturnSnippetsAsKeywords = GetReturnSnippetsAsKeywords();
    }
  }

  protected override SupportRequest CreateSupportRequest()
  {
    // Runs on the UI thread to capture that thread's SynchronizationContext; SupportRequest.Empty
    // is returned if none exists there.
    return Application.Instance.Invoke(() =>
      SynchronizationContext.Current is not null ? new SupportRequest(SynchronizationContext.Current) : SupportRequest.Empty);
  }

  async Task UpdateCodeText(CancellationToken token)
  {
    // Copies the widget's text into the code, then copies the widget's breakpoints too.
    if (_isReadonly) return;

    var text = await _monaco.GetTextAsync();
    // Counted before setting the text, so the Code.Text.Changed event this set raises is ignored
    // by OnCodeTextChanged rather than written back into the widget.
    Interlocked.Increment(ref _skipPullTextFromCode);
    // If setting the text transformed it, the transformed text is shown in the widget so both
    // sides match.
    if (Code.Text.Set(text).Transformed)
    {
      await _monaco.SetTextAsync(Code.Text);
    }
    await UpdateCodeBreakpointsAsync(token);
  }

  /// <summary>
  /// Rebuilds the code's breakpoint references from the widget's (line, enabled) pairs, but only
  /// when the code has debug controls.
  /// </summary>
  async Task UpdateCodeBreakpointsAsync(CancellationToken token)
  {
    if (Code.HasDebugControls)
    {
      RhinoCode.Logger.Debug($"Updating breakpoints on code {Code}");
      var breakpoints = new List<CodeReferenceBreakpoint>();
      var points = await _monaco.GetBreakpointsAsync();
      foreach (var (line, enabled) in points)
      {
        breakpoints.Add(new CodeReferenceBreakpoint(Code, line, enabled));
      }

      // A cancelled sync leaves the code's breakpoints as they were instead of overwriting them
      // with possibly stale widget state.
      if (token.IsCancellationRequested)
      {
        return;
      }

      // Counted so the Breakpoints.Changed event raised by ReplaceReferences is skipped by
      // OnCodeBreakpointsChanged.
      Interlocked.Increment(ref _skipPullBreakpointsFromCode);
      Code.DebugControls!.Breakpoints.ReplaceReferences(Code, breakpoints);
    }
  }

  async Task UpdateTextAsync(string text, CancellationToken token)
  {
    // Counted so the ContentChanged event from this SetTextAsync is not pushed back into the code
    // by OnEditorTextChanged.
    Interlocked.Increment(ref _skipPushTextToCode);
    await _monaco.SetTextAsync(text);
    await UpdateCodeBreakpointsAsync(token);
  }

  /// <summary>
  /// Makes the widget's breakpoints match the code's breakpoints for this Code. Matching lines get
  /// their enabled state corrected, widget lines without a code breakpoint are cleared, and code
  /// breakpoints missing from the widget are added.
  /// </summary>
  async Task UpdateBreakpointsAsync(IEnumerable<DebugBreakpoint> breakpoints, CancellationToken token)
  {
    RhinoCode.Logger.Debug($"Updating breakpoints on editor of {Code}");
    var references = breakpoints.WhereReferences(Code).ToList();
    var points = await _monaco.GetBreakpointsAsync();
    foreach (var (line, enabled) in points)
    {
      if (token.IsCancellationRequested)
      {
        return;
      }

      var position = new TextPosition(line);
      var breakpoint = references.FirstOrDefault(b => b.Reference.References(position));
      if (breakpoint is not null)
      {
        if (breakpoint.IsActive != enabled)
        {
          // Each SetBreakpointAt is counted, so the widget's BreakpointsChanged echo is not stored
          // back into the code.
          Interlocked.Increment(ref _skipPushBreakpointsToCode);
          SetBreakpointAt(line, breakpoint.IsActive);
        }
        // Removing matched breakpoints leaves only those the widget lacks for the second loop.
        references.Remove(breakpoint);
      }
      else
      {
        await _monaco.ClearBreakpointAsync(line);
      }
    }
    foreach (var breakpoint in references)
    {
      if (token.IsCancellationRequested)
      {
        return;
      }

      Interlocked.Increment(ref _skipPushBreakpointsToCode);
      SetBreakpointAt(breakpoint.Reference.Position.LineNumber, breakpoint.IsActive);
    }
  }

  async Task UpdateDiagnoseAsync(IEnumerable<Diagnostic> diagnostics)
  {
    // Runs on the UI thread. It replaces every diagnostic in the widget with those that have a
    // source reference and pass the current diagnose options.
    await Application.Instance.InvokeAsync(async () =>
    {
      await _monaco.ClearDiagnosticsAsync();
      await _monaco.AddDiagnosticsAsync(
        diagnostics.Where(d => d.HasReference && d.Matches(m_options.DiagnoseOptions))
      .Select(d => (d.Message, d.Severity, d.Reference.Position.LineNumber, d.Reference.Position.ColumnNumber, d.Reference.Position.LineNumber, d.Reference.Position.ColumnNumber + 3))
      .ToList(), true);
    });
  }

  async Task UpdatePackageReferencesAsync()
  {
    if (LanguageSpec.CSharp.Matches(Code.Language.Id))
    {
      // Package specifiers are parsed from the text on a thread-pool thread. The code's direct
      // references and the resolved package assemblies are then added to the completion provider.
      var specifiers = await Task.Run(() => Code.Text.GetPackageSpecs());

      AddCSharpReferences(Code.References);
      AddCSharpPackageReferences(specifiers.Packages);
    }
  }

  /// <summary>
  /// Synchronous counterpart used right after the provider is created in BeginCompletions.
  /// </summary>
  void AddCSharpCodeReferences()
  {
    AddCSharpReferences(Code.References);
    AddCSharpPackageReferences(Code.Text.GetPackageSpecs().Packages);
  }

  void AddCSharpPackageReferences(PackageSpecEntrySet packageSpecs)
  {
    // When resolution fails, no package assemblies are added, and the failure details are
    // discarded.
    if (packageSpecs.TryResolveReferences(Code, out var references, out _))
    {
      AddCSharpReferences(references);
    }
  }

  /// <summary>
  /// Relies on _csCompletionProvider having been created by BeginCompletions; only the assembly
  /// file paths are passed to it.
  /// </summary>
  void AddCSharpReferences(IEnumerable<CompileReference> references)
  {
    foreach (var assembly in references.GetAssemblies().Select(r => r.Path))
    {
      _csCompletionProvider.AddAssembly(assembly);
    }
  }

  void SetBreakpointAt(int line, bool enabled)
  {
    // The widget calls are not awaited, so this returns before the marker is actually placed.
    if (enabled)
    {
      _monaco.SetBreakpointAsync(line);
    }
    else
    {
      _monaco.SetDisabledBreakpointAsync(line);
    }
  }

  /// <summary>
  /// A styled font joins family and style with a space, for example family Consolas with style Bold
  /// gives "Consolas Bold".
  /// </summary>
  static string GetFontFamily(Font font) => font.IsStyled ? $"{font.Family} {font.Style}" : font.Family;

  public void ToggleDevMode()
  {
    _monaco.ShowDevTools();
  }

  void BeginCompletions()
  {
    // Previous C# delegates are cleared first, so a support-based setup leaves them null.
    _getCompletionItems = null;
    _resolveCompletionItem = null;
    _provideSignatureHelp = null;
    _provideHoverInfo = null;
    if (m_hasSupport)
    {
      // When the language support can complete or hover, its providers are registered and the
      // local C# provider is never built.
      if (m_support.Capabilities.CanComplete || m_support.Capabilities.CanHover)
      {
        if (m_support.Capabilities.CanComplete)
        {
          // Completion requests are triggered by a space or a dot, and resolving a completion
          // always returns an empty pair.
          _monaco.RegisterProvideCompletionsWithCompletionItemKindsAsync(GetCodeCompletionsAsync, EmptyResolveCompletionAsync, new() { ' ', '.' });
          _monaco.RegisterProvideSignatureHelpAsync(GetCodeSignatureAsync);
        }
        if (m_support.Capabilities.CanHover)
        {
          _monaco.RegisterProvideHoverInfoAsync(ProvideHoverInfo);
        }
        return;
      }
    }
    if (LanguageSpec.CSharp.Matches(Code.Language.Id))
    {
      var references = new List<string>();
      // Default assemblies are kept only when their file exists, then the runtime's and the
      // platforms' reference assemblies are appended.
      references.AddRange(CompletionProvider.DefaultAssemblies.Select(r => r.Location).Where(p => System.IO.File.Exists(p)));
      references.AddRange(Code.Language.Runtime.References.GetAssemblies().Select(ra => ra.Path));
      references.AddRange(RhinoCode.Platforms.GetReferences().GetAssemblies().Select(ra => ra.Path));
      try
      {
        _csCompletionProvider = CompletionProvider.Create(
          CompletionProvider.DefaultUsings,
          references,
          null,
          Ed.Eto.Ed.UseExternalAC, GetReturnSnippetsAsKeywords());
        _getCompletionItems = GetCompletionItemsAsync;
        _resolveCompletionItem = _csCompletionProvider.ResolveCompletionItem2;
        _provideSignatureHelp = _csCompletionProvider.ProvideSignatureHelp;
        _provideHoverInfo = _csCompletionProvider.ProvideHoverInfo;
        // UseExternalAC decides whether completions and signature help go to external windows or
        // to the widget's own inline UI; hover is registered the same way in both cases.
        if (Ed.Eto.Ed.UseExternalAC)
        {
          _monaco.RegisterProvideCompletionsWithExtWindowsAsync(_getCompletionItems, _resolveCompletionItem);
          _monaco.RegisterProvideSignatureHelpWithExtWindowsAsync(_provideSignatureHelp);
        }
        else
        {
          _monaco.RegisterProvideCompletionsAsync(_getCompletionItems, _resolveCompletionItem, CompletionProvider.CompletionProviderTriggers2);
          _monaco.RegisterProvideSignatureHelpAsync2(_provideSignatureHelp);
        }
        _monaco.RegisterProvideHoverInfoAsync(_provideHoverInfo);
        AddCSharpCodeReferences();
      }
      catch (Exception ex)
      {
        // A failure is only logged. Any delegates assigned before it stay in place.
        RhinoCode.Logger.Error($"Error creating CSharp autocompletion on script {Code.Id} | {ex}");
      }
    }
  }

  void EndCompletions()
  {
    // Instead of unregistering, empty providers are registered, so the widget keeps getting
    // answers but receives no items.
    _monaco.RegisterProvideCompletionsWithCompletionItemKindsAsync(EmptyCodeCompletionAsync, EmptyResolveCompletionAsync, null);
    _monaco.RegisterProvideSignatureHelpAsync(EmptyCodeSignatureAsync);
    _monaco.RegisterProvideHoverInfoAsync(EmptyCodeHoverAsync);
    _getCompletionItems = null;
    _resolveCompletionItem = null;
    _provideSignatureHelp = null;
    _provideHoverInfo = null;
  }

  bool GetReturnSnippetsAsKeywords()
  {
    // Snippets defaults to enabled, so an unset option returns false; snippets are returned as
    // keywords only when the option is explicitly false.
    return !(m_options.CompleteOptions.Snippets ?? true);
  }

  async Task<List<(string Text, string Kind)>> GetCodeCompletionsAsync(string _1, int position, char _2)
  {
    // Waits 10 ms before asking the language support, then turns each item's kind into its string
    // name.
    await Task.Delay(10);
    return (from ci in await CompleteAsync(position) select (ci.Text, ci.Kind.ToString())).ToList();
  }

  async Task<(int, int, IList<(int, string, string, IList<(string ContextName, string ParamName)>)>)> GetCodeSignatureAsync(string _1, int position)
  {
    var sinfos = await CompleteSignatureAsync(position);
    var sigs = new List<(int, string, string, IList<(string ContextName, string ParamName)>)>();
    foreach (var sinfo in sinfos)
    {
      // Each parameter entry pairs the signature description with the parameter name, and a
      // signature without parameters gets one empty entry.
      var paramNames = sinfo.Parameters.Select(p => (sinfo.Description, p.Name)).ToList();
      var pc = paramNames.Count;
      if (pc == 0)
      {
        paramNames.Add((sinfo.Description, string.Empty));
      }
      // When the active parameter index is past the named parameters, empty entries are appended.
      // For index 4 with 2 parameters, i runs 2, 1, 0, adding three entries for a total of five.
      if (sinfo.ParameterIndex > pc)
      {
        for (var i = sinfo.ParameterIndex - pc; i >= 0; i--)
        {
          paramNames.Add((sinfo.Description, string.Empty));
        }
      }
      sigs.Add((sinfo.ParameterIndex, sinfo.Description, sinfo.Text, paramNames));
    }
    return (0, 0, sigs);
  }

  async Task<List<CompletionItem>> GetCompletionItemsAsync(string _1, int position, int lineNumber, int column, char ch)
  {
    await Task.Delay(10);
    // When the text is transformed for completion, the provider sees the transformed text and its
    // mapped offset; otherwise it sees the raw text and position.
    return Code.Text.TryGetTransformed(position, m_options.CompleteOptions, out var text, out var offset) ?
      await _csCompletionProvider.GetCompletionItems(text, offset, lineNumber, column, ch) :
      await _csCompletionProvider.GetCompletionItems(Code.Text, position, lineNumber, column, ch);
  }

  async Task<List<string>> ProvideHoverInfo(string _1, int position)
  {
    return (from ci in await HoverAsync(position) select ci.Text).ToList();
  }

  /// <summary>
  /// Empty providers registered by EndCompletions so the widget receives no completions, hover or
  /// signatures.
  /// </summary>
  Task<List<(string Text, string Kind)>> EmptyCodeCompletionAsync(string _1, int _2, char _3) => Task.FromResult(new List<(string, string)>());

  Task<(string, string)> EmptyResolveCompletionAsync(string _1) => Task.FromResult((string.Empty, string.Empty));

  Task<List<string>> EmptyCodeHoverAsync(string _1, int _2) => Task.FromResult(new List<string>());

  Task<(int, int, IList<(int, string, string, IList<(string, string)>)>)> EmptyCodeSignatureAsync(string _1, int _2) => Task.FromResult((0, 0, (IList<(int, string, string, IList<(string, string)>)>)new List<(int, string, string, IList<(string, string)>)>()));

  /// <summary>
  /// Subscribed only after the initial text load in OnEditorInitialized, so loading the text into
  /// the widget does not write it back into the code.
  /// </summary>
  void BeginEditorEvents()
  {
    _monaco.ContentChanged += OnEditorTextChanged;
    _monaco.BreakpointsChanged += OnEditorBreakpointsChanged;
    _monaco.ContextMenu += OnEditorContextMenu;
    _monaco.ErrMsgClicked += OnEditorErrorMessageClicked;
  }

  void EndEditorEvents()
  {
    _monaco.ContentChanged -= OnEditorTextChanged;
    _monaco.BreakpointsChanged -= OnEditorBreakpointsChanged;
    _monaco.ContextMenu -= OnEditorContextMenu;
    _monaco.ErrMsgClicked -= OnEditorErrorMessageClicked;
  }

  void BeginCodeEvents()
  {
    Code.Text.Changed += OnCodeTextChanged;
    Code.Diagnostics.Changed += OnCodeDiagnosticsChanged;
    Code.DebugControlsSet += OnCodeDebugControlsSet;

    // Debug controls may be replaced later; OnCodeDebugControlsSet moves the breakpoint
    // subscription to the new ones.
    SubscribeDebugControls(Code.DebugControls);
  }

  void EndCodeEvents()
  {
    Code.Text.Changed -= OnCodeTextChanged;
    Code.Diagnostics.Changed -= OnCodeDiagnosticsChanged;
    UnsubscribeDebugControls(Code.DebugControls);
    Code.DebugControlsSet -= OnCodeDebugControlsSet;
  }

  /// <summary>
  /// An async void handler, so exceptions are caught and logged here instead of escaping onto the
  /// UI thread.
  /// </summary>
  async void OnEditorTextChanged(object _1, ContentChangedEventArgs args)
  {
    // Positive while the widget is reporting text this class set itself; one event is consumed per
    // count.
    if (_skipPushTextToCode > 0)
    {
      Interlocked.Decrement(ref _skipPushTextToCode);
      return;
    }

    try
    {
      await UpdateCodeText(_pushTextTask.NextToken());
    }
    catch (Exception ex)
    {
      RhinoCode.Logger.Error($"Error calling OnEditorTextChanged | {ex}");
    }
  }

  async void OnEditorBreakpointsChanged(object _1, BreakpointsChangedEventArgs args)
  {
    if (_skipPushBreakpointsToCode > 0)
    {
      Interlocked.Decrement(ref _skipPushBreakpointsToCode);
      return;
    }

    try
    {
      // We only want to store the breakpoints when the user changes them in the editor.
      // Otherwise we would overwrite the breakpoints stored in the code, whilst being traced.
      await UpdateCodeBreakpointsAsync(_pushBreakpointTask.NextToken());
    }
    catch (Exception ex)
    {
      RhinoCode.Logger.Error($"Error calling OnEditorBreakpointsChanged | {ex}");
    }
  }

  /// <summary>
  /// Code-side text change. Unless it is the echo of UpdateCodeText, the new text is sent to the
  /// widget on the UI thread.
  /// </summary>
  void OnCodeTextChanged(Code code, Code.TextChangedArgs args)
  {
    if (_skipPullTextFromCode > 0)
    {
      Interlocked.Decrement(ref _skipPullTextFromCode);
      return;
    }

    Application.Instance?.InvokeAsync(() =>
      UpdateTextAsync(code.Text, _pullTextTask.NextToken()));
  }

  void OnCodeDiagnosticsChanged(Code code)
  {
    Application.Instance?.InvokeAsync(() =>
      UpdateDiagnoseAsync(code.Diagnostics));
  }

  /// <summary>
  /// Code-side breakpoint change, ignored once per count of _skipPullBreakpointsFromCode set by
  /// UpdateCodeBreakpointsAsync.
  /// </summary>
  void OnCodeBreakpointsChanged(DebugBreakpointSet breakpoints)
  {
    if (_skipPullBreakpointsFromCode > 0)
    {
      Interlocked.Decrement(ref _skipPullBreakpointsFromCode);
      return;
    }
    Application.Instance?.InvokeAsync(() =>
      UpdateBreakpointsAsync(breakpoints, _pullBreakpointTask.NextToken()));
  }

  void OnCodeDebugControlsSet(Code code, Code.DebugControlsSetEventArgs args)
  {
    // Unsubscribes from the replaced controls and subscribes to the current ones, so breakpoint
    // events only come from the active debug controls.
    UnsubscribeDebugControls(args.Previous);
    SubscribeDebugControls(Code.DebugControls);
  }

  void SubscribeDebugControls(IDebugControls controls)
  {
    // Code without debug controls has no breakpoints to watch, so null is ignored.
    if (controls is null) return;
    controls.Breakpoints.Changed += OnCodeBreakpointsChanged;
  }

  void UnsubscribeDebugControls(IDebugControls controls)
  {
    if (controls is null) return;
    controls.Breakpoints.Changed -= OnCodeBreakpointsChanged;
  }

  void OnEditorContextMenu(object sender, ContextMenuEventArgs e)
  {
    // Converts the widget's selection and click coordinates into the base editor context-menu
    // event.
    OnContextMenu(new EditorContextMenuEventArgs(new TextRange(e.StartLine, e.StartCharacter, e.EndLine, e.EndCharacter), e.X, e.Y));
  }

  void OnEditorErrorMessageClicked(object sender, ErrMsgClickedEventArgs e)
  {
    // The first item of the clicked message info becomes the line position, and the second is
    // passed along with it.
    OnErrorExpanded(new EditorContextErrorExpandedArgs(new TextPosition(e.Info.Item1), e.Info.Item2));
  }

  Task<bool> Yield()
  {
    // Before initialization completes, callers await the shared init task. Afterwards the stored
    // result is returned at once, so false turns every guarded command into a no-op.
    return _isReady.HasValue ? Task.FromResult(_isReady.Value) : _isInitd.Task;
  }

  async void OnEditorInitialized(object _1, EventArgs _2)
  {
    try
    {
      await OnEditorInitialized();
    }
    catch (Exception ex)
    {
      RhinoCode.Logger.Error($"Error calling OnEditorInitialized | {ex}");
    }
  }

  async Task OnEditorInitialized()
  {
    RhinoCode.Logger.Debug($"Begin init monaco for {Code.Title}");
    // If the widget was disposed before it loaded, the context is marked not ready and nothing is
    // set up.
    if (_monaco is not null && !_monaco.IsDisposed)
    {
      var font = m_theme.Font!.Value;
      _monaco.FontFamily = GetFontFamily(font);
      _monaco.FontSize = Convert.ToInt16(font.Size);

      var minimap = m_options.MiniMap ?? false;
      _monaco.MinimapEnabled = minimap;
      _monaco.VerticalScrollbarEnabled = !minimap;

      _monaco.WhitespaceVisible = m_options.WhiteSpaces ?? false;
      await _monaco.SetIndentationGuidesVisibleAsync(m_options.IndentationGuides ?? false);

      // The text is loaded before any event subscription, and the marker regions are folded right
      // after loading.
      await _monaco.SetTextAsync(Code.Text);
      await _monaco.FoldAllMarkerRegionsAsync();

      if (Code.HasDebugControls)
      {
        // Pushes the code's existing breakpoints into the widget before the widget's
        // BreakpointsChanged handler is attached.
        await UpdateBreakpointsAsync(Code.DebugControls.Breakpoints, _pullBreakpointTask.NextToken());
      }

      BeginCodeEvents();
      BeginEditorEvents();

      // Completion is on unless the option is explicitly false.
      if (m_options.Completion ?? true)
      {
        BeginCompletions();
      }

      _isReady = true;
    }
    else
    {
      _isReady = false;
    }
    // Releases every command waiting in Yield with the final readiness value.
    _isInitd.SetResult(_isReady.Value);
    _monaco.Focus();

    RhinoCode.Logger.Debug($"Monaco initialized for {Code.Title}");
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      // Set first so commands issued after disposal do nothing, even before the widget itself is
      // disposed.
      _isReady = false;
      _monaco.EditorInitialized -= OnEditorInitialized;
      EndEditorEvents();
      EndCodeEvents();
      // Dispose the monaco control only after the editor had a chance to initialize,
      // otherwise there are continuation errors.
      DisposeAsync();
    }
    base.Dispose(disposing);
  }

  async Task DisposeAsync()
  {
    // Initialization is waited for at most 2000 ms; after that the widget is disposed anyway.
    using var tokenSource = new CancellationTokenSource(2000);
    await Task.Run(() => { WaitInit(tokenSource.Token); });

    // Drops the completion engine and delegates before disposing the widget.
    _csCompletionProvider = null;
    _getCompletionItems = null;
    _resolveCompletionItem = null;
    _provideHoverInfo = null;
    _provideSignatureHelp = null;

    _monaco.Dispose();
    RhinoCode.Logger.Debug($"Disposed monaco...");
  }

  void WaitInit(CancellationToken token)
  {
    RhinoCode.Logger.Debug($"Wait for monaco init before dispose...");
    // Polls the widget's initialized flag in a tight loop until it becomes true or the token's
    // timeout passes.
    while (!_monaco.EditorIsInitialized)
    {
      if (token.IsCancellationRequested)
      {
        RhinoCode.Logger.Debug($"Monaco dispose cancelled after timeout");
        return;
      }
    }
  }
}
