/*
 * Exposes one workspace's options through three change groups. Layout and run switches write into
 * the workspace's stored options and call TriggerWorkspace. Code editor toggles rewrite the shared
 * EditorOptions record, call Trigger and then tell the editor that shared options changed. Browser
 * filters live only in this object. Each setter marks its group in one OptionsChange whose flags
 * build up until Reset, and no setter compares the new value to the old one, so writing the same
 * value still marks a change.
 */
using Rhino.Runtime.Code.Execution;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor
{
  /// <summary>
  /// The options of the editor's active workspace. Tray and run switches are kept in the
  /// workspace; code editor switches are shared by all editors and stored with the configs.
  /// </summary>
  internal sealed class RCEOptions : WorkspaceProperty<OptionsScope, IOptionsChange>, IOptions
  {
    /// <summary>
    /// Shared by every setter; flags from several setters build up in it until Reset.
    /// </summary>
    private readonly OptionsChange _change = new OptionsChange();
    private IEnumerable<BrowserFilter> _browserFilters = Array.Empty<BrowserFilter>();

    public RCEOptions(RCE rce, Workspace workspace) : base(workspace)
    {
      // Starts with scope Any, so a change read before any setter runs already carries that scope.
      _change.SetScope(OptionsScope.Any);
    }

    public override IOptionsChange CurrentChange => _change;

    /// <summary>
    /// These first seven switches are layout options and mark LayoutOptionsChanged; the five below
    /// them mark EditorOptionsChanged.
    /// </summary>
    public bool ShowBrowser { get => m_workspace.Options.ShowBrowser; set => SetLayout(() => m_workspace.Options.ShowBrowser = value); }
    public bool ShowConsole { get => m_workspace.Options.ShowConsole; set => SetLayout(() => m_workspace.Options.ShowConsole = value); }
    public bool ShowDashboard { get => m_workspace.Options.ShowDashboard; set => SetLayout(() => m_workspace.Options.ShowDashboard = value); }
    public bool CompactDashboard { get => m_workspace.Options.CompactDashboard; set => SetLayout(() => m_workspace.Options.CompactDashboard = value); }
    public bool CompactTabs { get => m_workspace.Options.CompactTabs; set => SetLayout(() => m_workspace.Options.CompactTabs = value); }
    public bool CompactBrowser { get => m_workspace.Options.CompactBrowser; set => SetLayout(() => m_workspace.Options.CompactBrowser = value); }
    public bool CompactConsole { get => m_workspace.Options.CompactConsole; set => SetLayout(() => m_workspace.Options.CompactConsole = value); }
    public bool AutoOpenExternEditors { get => m_workspace.Options.AutoOpenExternEditors; set => SetEditor(() => m_workspace.Options.AutoOpenExternEditors = value); }
    public bool MinimizeOnExecute { get => m_workspace.Options.MinimizeOnExecute; set => SetEditor(() => m_workspace.Options.MinimizeOnExecute = value); }
    public bool RecordUndoOnExecute { get => m_workspace.Options.RecordUndoOnExecute; set => SetEditor(() => m_workspace.Options.RecordUndoOnExecute = value); }
    public bool CaptureOutputLineByLine { get => m_workspace.Options.CaptureOutputLineByLine; set => SetEditor(() => m_workspace.Options.CaptureOutputLineByLine = value); }
    public int MaxRecentFiles { get => m_workspace.Options.MaxRecentFiles; set => SetEditor(() => m_workspace.Options.MaxRecentFiles = value); }

    public IEnumerable<BrowserFilter> BrowserFilters
    {
      get => _browserFilters;
      // Copies to an array, so later changes to the caller's sequence do not show here, and a null
      // value becomes empty.
      set => SetEditor(() => _browserFilters = value?.ToArray() ?? Array.Empty<BrowserFilter>());
    }

    /// <summary>
    /// Runs write to the streams of the build kind they were asked for.
    /// </summary>
    public BuildKind GetStreamKind(BuildKind buildKind) => buildKind;

    public EditorOptions GetEditorOptions() => RCE.SharedOptions.EditorOptions;

    public EditorOptions GetEditorOptions(LanguageSpec langSpec) =>
      RCE.SharedOptions.GetLanguageOptions(langSpec).EditorOptions;

    /// <summary>
    /// Builds a new theme on each call: Dark when the theme registry is dark, Light otherwise.
    /// </summary>
    public EditorTheme GetEditorTheme() => new EditorTheme
    {
      Appearance = ThemeRegistry.IsDark ? Rhino.Runtime.Code.Display.Appearance.Dark : Rhino.Runtime.Code.Display.Appearance.Light
    };

    /// <summary>
    /// Builds a new default instance on each call.
    /// </summary>
    public EmbeddedOptions GetEmbeddedOptions() => new EmbeddedOptions();

    /// <summary>
    /// Each toggle builds a copy of the shared record with one switch changed through a with
    /// expression, leaving the other switches as they were.
    /// </summary>
    public void ToggleLineNumbers(bool state) => SetEditing(o => o with { LineNumbers = state });
    public void ToggleWhiteSpaces(bool state) => SetEditing(o => o with { WhiteSpaces = state });
    public void ToggleMiniMap(bool state) => SetEditing(o => o with { MiniMap = state });
    public void ToggleDiagnostics(bool state) => SetEditing(o => o with { Diagnostics = state });
    public void ToggleFormatting(bool state) => SetEditing(o => o with { Formatting = state });
    public void ToggleHover(bool state) => SetEditing(o => o with { Hover = state });
    public void ToggleCompletion(bool state) => SetEditing(o => o with { Completion = state });
    /// <summary>
    /// The completion switches are nested, so a new CompleteOptions is built and swapped in;
    /// ToggleWordBasedComplete(false), for example, keeps Nested and Snippets as they were.
    /// </summary>
    public void ToggleWordBasedComplete(bool state) => SetEditing(o => o with { CompleteOptions = o.CompleteOptions with { WordBased = state } });
    public void ToggleNestedComplete(bool state) => SetEditing(o => o with { CompleteOptions = o.CompleteOptions with { Nested = state } });
    public void ToggleSnippetsComplete(bool state) => SetEditing(o => o with { CompleteOptions = o.CompleteOptions with { Snippets = state } });

    /// <summary>
    /// Applies the value before marking and triggering, so handlers read the new value.
    /// </summary>
    private void SetLayout(Action set)
    {
      set();
      _change.LayoutOptionsChanged = true;
      TriggerWorkspace();
    }

    /// <summary>
    /// Follows the same order as SetLayout, under the editor options flag.
    /// </summary>
    private void SetEditor(Action set)
    {
      set();
      _change.EditorOptionsChanged = true;
      TriggerWorkspace();
    }

    /// <summary>
    /// Code editor switches are shared: every editor hears of the change.
    /// </summary>
    private void SetEditing(Func<EditorOptions, EditorOptions> change)
    {
      // The shared record is replaced before the flag is set and Trigger runs, so any handler
      // already reads the new options. These switches are not stored in the workspace, and Trigger
      // is called here, not TriggerWorkspace.
      RCE.SharedOptions.EditorOptions = change(RCE.SharedOptions.EditorOptions);
      _change.EditingOptionsChanged = true;
      Trigger();
      RCE.OnSharedOptionsChanged();
    }

    private sealed class OptionsChange : PropertyChange<OptionsScope>, IOptionsChange
    {
      public override OptionsScope Scope { get; protected set; }

      /// <summary>
      /// True when any flag is set.
      /// </summary>
      public bool OptionsChanged => Scope != OptionsScope.None;

      public bool EditingOptionsChanged
      {
        get => Scope.HasFlag(OptionsScope.EditingOptions);
        set => Set(OptionsScope.EditingOptions, value);
      }

      public bool EditorOptionsChanged
      {
        get => Scope.HasFlag(OptionsScope.EditorOptions);
        set => Set(OptionsScope.EditorOptions, value);
      }

      public bool LayoutOptionsChanged
      {
        get => Scope.HasFlag(OptionsScope.LayoutOptions);
        set => Set(OptionsScope.LayoutOptions, value);
      }

      public override void SetScope(OptionsScope scope) => Scope |= scope;

      /// <summary>
      /// Gives a new id and an empty scope.
      /// </summary>
      public override void Reset()
      {
        base.Reset();
        Scope = OptionsScope.None;
      }

      /// <summary>
      /// Sets or clears one flag and leaves the rest; for example, a scope of
      /// LayoutOptions|EditorOptions becomes LayoutOptions when EditorOptionsChanged is set to
      /// false.
      /// </summary>
      private void Set(OptionsScope scope, bool value) =>
        Scope = value ? Scope | scope : Scope & ~scope;
    }
  }
}
