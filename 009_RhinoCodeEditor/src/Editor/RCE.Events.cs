/*
 * Builds the editor window's panel layout, wires panel events to handlers that update the shared
 * editor state, and switches the window content between the main editor and the UpsideDown panel.
 * InitLayout creates the panels and nests them: the console splitter holds the codes panel (or a
 * drop panel) with the console, and the browser splitter holds the browser with that console
 * splitter. InitLayoutEvents subscribes the handlers, and DeInitLayoutEvents and DeInitLayout undo
 * both steps. Most handlers turn a panel event into a call on ActiveState or ActiveOptions, whose
 * change notifications then refresh the controls. Minimize-on-execute is tracked through
 * _moeState, so a late timer does not minimize a recovered window.
 */
using Eto.Drawing;
using Eto.Forms;
using RhinoCodeEditor.Editor.Commands;
using RhinoCodeEditor.Editor.Menus;
using RhinoCodeEditor.Editor.Panels;
using RhinoCodeEditor.Editor.Panels.Browsers;
using RhinoCodeEditor.Editor.Panels.Codes;
using RhinoCodeEditor.Editor.Panels.Consoles;
using RhinoCodeEditor.Editor.Panels.Splitters;
using RhinoCodeEditor.Extensions;
using RhinoCodeEditor.Themes;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Projects;

using App = Eto.Forms.Application;
using Localization = Rhino.UI.Localization;

namespace RhinoCodeEditor.Editor
{
  partial class RCE
  {
    #region Private Variables
    /// <summary>
    /// Language list shown when the UpsideDown panel is toggled on by hand, without progress
    /// tracking.
    /// </summary>
    private static readonly LanguageSpec[] s_trackingLangs;
    /// <summary>
    /// Placeholder panel swapped into the console splitter in place of the codes panel when no code
    /// is shown.
    /// </summary>
    private CodesDrop _codesDrop;
    private ConsoleSplitter _consoleSplitter;
    private BrowserSplitter _browserSplitter;
    #endregion

    #region Layout Setup and Init
    public BrowserPanel Browser { get; private set; }

    public StatusPanel Status { get; private set; }

    public UpsideDownPanel UpsideDown { get; private set; }

    /// <summary>
    /// Returns true when the UpsideDown panel is now showing and false when the editor is; from any
    /// state other than ShowingEditor, including Empty, it shows the editor.
    /// </summary>
    public bool ToggleUpsideDown()
    {
      if (_boardState == EditorUpsideDownState.ShowingEditor)
      {
        ShowUpsideDown(s_trackingLangs, false);
        return true;
      }

      ShowEditor();
      return false;
    }

    /// <summary>
    /// Only creates panels and splitters; InitLayoutEvents must run afterwards because it
    /// subscribes to these instances, and window content is set later by ShowEditor or
    /// ShowUpsideDown.
    /// </summary>
    private void InitLayout()
    {
      #region Panels
      Menu = new MainMenuBar(this);
      Dashboard = new DashboardPanel(this);

      Codes = new CodesPanel(this);

      Console = new ConsolePanel(this);
      Browser = new BrowserPanel(this);

      Status = new StatusPanel(this);

      UpsideDown = new UpsideDownPanel(this);
      #endregion

      #region Spliter and Drops
      _codesDrop = new CodesDrop(this);
      #endregion

      #region Console and Code Editor Splitter

      // The console splitter's first side starts as the codes panel; ToggleCodes can swap in
      // _codesDrop later.
      _consoleSplitter = new ConsoleSplitter(Console, Codes, _codesDrop);
      #endregion

      #region Browser and Console Splitter

      // The browser splitter wraps the console splitter, so the browser sits beside both codes and
      // console.
      _browserSplitter = new BrowserSplitter(Browser, _consoleSplitter);

      #endregion
    }

    /// <summary>
    /// Every subscription here has a matching removal in DeInitLayoutEvents, so a new handler needs
    /// its removal added there too; the four ExpandError events share one handler.
    /// </summary>
    private void InitLayoutEvents()
    {
      Codes.Editors.OpenedCode += OnEditorsOpenedCode;
      Codes.Editors.ErrorExpanded += OnEditorsErrorExpanded;
      Codes.Editors.EditContextChanged += OnEditorsEditContextChanged;

      Console.Diagnostics.SelectionChanged += OnConsoleMessagesSelectionChanged;
      Console.Breakpoints.DebugView.BreakpointSelectionChanged += OnBreakpointSelectionChanged;
      Console.VariableWatch.DebugView.ExpressionsChanged += OnConsoleWatchExpressionsChanged;
      Console.CallStack.DebugView.StackFrameSelectionChanged += OnCallStackSelectionChanged;
      Console.CallStack.DebugView.ContextLockToggled += OnCallStackLockToggled;

      Browser.Project.SelectionChanged += OnProjectSelectionChanged;
      Browser.Project.ExpandError += OnBrowserExpandError;

      Browser.Explorer.SelectionChanged += OnExplorerSelectionChanged;
      Browser.Explorer.SearchCriteriaChanged += OnExplorerSearchCriteriaChanged;
      Browser.Explorer.ExpandError += OnBrowserExpandError;

      Browser.Search.SelectionChanged += OnSearchSelectionChanged;
      Browser.Search.SearchCriteriaChanged += OnSearchCriteriaChanged;

      Browser.Templates.SelectionChanged += OnTemplatesSelectionChanged;
      Browser.Templates.ExpandError += OnBrowserExpandError;

      Browser.Examples.SelectionChanged += OnExamplesSelectionChanged;
      Browser.Examples.ExpandError += OnBrowserExpandError;

      Browser.Tests.SelectionChanged += OnTestsSelectionChanged;
      Browser.Tests.ExpandError += OnBrowserExpandError;

      Browser.Help.SelectionChanged += OnHelpSelectionChanged;
      Browser.Help.SearchCriteriaChanged += OnHelpSearchCriteriaChanged;

      UpsideDown.Dismissed += OnUpsideDownDismissed;

      _consoleSplitter.Expanded += OnConsoleSplitterExpanded;
      _consoleSplitter.Reduced += OnConsoleSplitterReduced;

      _browserSplitter.Expanded += OnBrowserSplitterExpanded;
      _browserSplitter.Reduced += OnBrowserSplitterReduced;
    }

    /// <summary>
    /// Sets the console splitter's first panel before switching content, so a state without code
    /// shows the drop panel.
    /// </summary>
    private void ShowEditor(bool hasCodes)
    {
      _consoleSplitter.ToggleCodes(hasCodes);
      ShowEditor();
    }

    /// <summary>
    /// Content is rebuilt only when coming from another state, so repeated calls keep the current
    /// layout and do not run HideLanguages or the tray toggle again.
    /// </summary>
    private void ShowEditor()
    {
      if (_boardState != EditorUpsideDownState.ShowingEditor)
      {
        Content = new TableLayout
        {
          Rows =
          {
            new TableRow(Dashboard),
            new TableRow { ScaleHeight = true, Cells = { _browserSplitter } },
            new TableRow(Status)
          }
        };

        UpsideDown.HideLanguages();
        Status.ToggleTrays(true);
      }

      _boardState = EditorUpsideDownState.ShowingEditor;
    }

    /// <summary>
    /// trackProgress goes to the UpsideDown panel; ToggleUpsideDown passes false, while the
    /// Initializing state passes true with the required languages.
    /// </summary>
    private void ShowUpsideDown(IEnumerable<LanguageSpec> specs, bool trackProgress)
    {
      if (_boardState != EditorUpsideDownState.ShowingUpsideDown)
      {
        Content = new TableLayout
        {
          Rows =
          {
            new TableRow { ScaleHeight = true, Cells = { UpsideDown } },
            new TableRow(Status)
          }
        };

        UpsideDown.ShowLanguages(specs, trackProgress);
        Status.ToggleTrays(false);
      }

      _boardState = EditorUpsideDownState.ShowingUpsideDown;
    }

    /// <summary>
    /// Does nothing when embedded or when the option is off. Otherwise it marks the window to be
    /// minimized, focuses the owner window if needed and waits 200 ms. It then minimizes only if
    /// _moeState is still BeMinimized, so a RecoverFromMinimize during the delay keeps the window
    /// up.
    /// </summary>
    async Task MinimizeOnExecute()
    {
      if (LaunchOptions.Embedded || !ActiveOptions.MinimizeOnExecute)
      {
        return;
      }

      _moeState = MOEState.BeMinimized;
      if ((Owner as Window) is { } owner)
      {
        if (!owner.HasFocus)
          owner.Focus();
      }

      await Task.Delay(200);
      OnMinimizeOnExecute();
    }

    /// <summary>
    /// Returns early only when the window is not marked minimized and minimizing is disabled or
    /// embedded; otherwise it marks the window visible and focuses it if minimized. Example: option
    /// on, state BeVisible, so the condition is false and recovery still runs.
    /// </summary>
    void RecoverFromMinimize()
    {
      if (!(MOEState.BeMinimized == _moeState) && 
        (LaunchOptions.Embedded || !ActiveOptions.MinimizeOnExecute))
      {
        return;
      }

      _moeState = MOEState.BeVisible;
      OnRecoverFromExecute();
    }

    void OnMinimizeOnExecute()
    {
      if (MOEState.BeMinimized == _moeState)
        Minimize();
    }

    /// <summary>
    /// Focuses only a loaded window that is currently minimized.
    /// </summary>
    void OnRecoverFromExecute()
    {
      if (Loaded && WindowState == WindowState.Minimized)
        base.Focus();
    }

    /// <summary>
    /// Removes the handlers in reverse order, so the panels' events no longer hold delegates to
    /// this form.
    /// </summary>
    private void DeInitLayoutEvents()
    {
      _browserSplitter.Expanded -= OnBrowserSplitterExpanded;
      _browserSplitter.Reduced -= OnBrowserSplitterReduced;

      _consoleSplitter.Expanded -= OnConsoleSplitterExpanded;
      _consoleSplitter.Reduced -= OnConsoleSplitterReduced;

      UpsideDown.Dismissed -= OnUpsideDownDismissed;

      Browser.Help.SearchCriteriaChanged -= OnHelpSearchCriteriaChanged;
      Browser.Help.SelectionChanged -= OnHelpSelectionChanged;

      Browser.Tests.SelectionChanged -= OnTestsSelectionChanged;
      Browser.Tests.ExpandError -= OnBrowserExpandError;

      Browser.Examples.SelectionChanged -= OnExamplesSelectionChanged;
      Browser.Examples.ExpandError -= OnBrowserExpandError;

      Browser.Templates.SelectionChanged -= OnTemplatesSelectionChanged;
      Browser.Templates.ExpandError -= OnBrowserExpandError;

      Browser.Search.SearchCriteriaChanged -= OnSearchCriteriaChanged;
      Browser.Search.SelectionChanged -= OnSearchSelectionChanged;

      Browser.Explorer.SearchCriteriaChanged -= OnExplorerSearchCriteriaChanged;
      Browser.Explorer.SelectionChanged -= OnExplorerSelectionChanged;
      Browser.Explorer.ExpandError -= OnBrowserExpandError;

      Browser.Project.SelectionChanged -= OnProjectSelectionChanged;
      Browser.Project.ExpandError -= OnBrowserExpandError;

      Console.Diagnostics.SelectionChanged -= OnConsoleMessagesSelectionChanged;
      Console.Breakpoints.DebugView.BreakpointSelectionChanged -= OnBreakpointSelectionChanged;
      Console.VariableWatch.DebugView.ExpressionsChanged -= OnConsoleWatchExpressionsChanged;
      Console.CallStack.DebugView.StackFrameSelectionChanged -= OnCallStackSelectionChanged;
      Console.CallStack.DebugView.ContextLockToggled -= OnCallStackLockToggled;

      Codes.Editors.EditContextChanged -= OnEditorsEditContextChanged;
      Codes.Editors.OpenedCode -= OnEditorsOpenedCode;
      Codes.Editors.ErrorExpanded -= OnEditorsErrorExpanded;
    }

    /// <summary>
    /// Splitters drop their targets before they are disposed, the panels are disposed after them,
    /// and Content is cleared last; the command prompt is closed here because it is kept hidden
    /// between uses.
    /// </summary>
    private void DeInitLayout()
    {
      _browserSplitter.RemoveTargets();
      _browserSplitter.Dispose();

      _consoleSplitter.RemoveTargets();
      _consoleSplitter.Dispose();

      _codesDrop.Dispose();

      _prompt?.Close();
      _prompt = null;

      Status.Dispose();
      Browser.Dispose();
      Console.Dispose();

      Codes.Dispose();

      UpsideDown.Dispose();
      Dashboard.Dispose();

      Menu.Dispose();
      Content = null;
    }

    /// <summary>
    /// Vertical splitter with the console tray as its second panel and either the codes panel or
    /// the drop panel as its first; minimum heights come from the theme.
    /// </summary>
    private class ConsoleSplitter : PanelSplitter<ConsolePanel.ConsolesTabTray>
    {
      protected CodesPanel m_codes;
      protected CodesDrop m_drop;

      public ConsoleSplitter(ConsolePanel consolePanel, CodesPanel codes, CodesDrop drop)
        : base(PanelSplitterTabTray.Panel2, consolePanel, codes, Theme.MinConsoleHeight, Theme.MinCodeEditorHeight)
      {
        m_codes = codes;
        m_drop = drop;
        Orientation = Orientation.Vertical;
      }

      /// <summary>
      /// true shows the codes panel and false the drop panel; Panel1 is reassigned only when it
      /// differs, so repeated calls leave the shown panel in place.
      /// </summary>
      public void ToggleCodes(bool state)
      {
        if (state)
        {
          if (Panel1 != m_codes)
            Panel1 = m_codes;

          return;
        }

        if (Panel1 != m_drop)
          Panel1 = m_drop;
      }

      /// <summary>
      /// The drop panel gets the active theme's field color here, whether or not it is currently
      /// shown.
      /// </summary>
      public override void UpdateTheme()
      {
        base.UpdateTheme();
        m_drop.BackgroundColor = ThemeRegistry.ActiveTheme.FieldColor;
      }
    }

    /// <summary>
    /// Horizontal splitter with the browser tray as its first panel and the console splitter as its
    /// second; minimum widths come from the theme.
    /// </summary>
    private class BrowserSplitter : PanelSplitter<BrowserPanel.BrowsersTabTray>
    {
      public BrowserSplitter(BrowserPanel browserPanel, ConsoleSplitter splitter)
        : base(PanelSplitterTabTray.Panel1, browserPanel, splitter, Theme.MinBrowserWidth, Theme.MinCodeEditorWidth)
      {
        Orientation = Orientation.Horizontal;
      }
    }
    #endregion

    #region Layout Events

    #region Editor Panel Event Handlers

    /// <summary>
    /// Only link events that carry a template act. Self-editing languages open their own editor
    /// with the current editor options and theme; other code is added to the workspace state. Any
    /// failure is logged and shown as an error notification instead of leaving the handler.
    /// </summary>
    private void OnEditorsOpenedCode(object sender, EditorContextOpenCodeArgs e)
    {
      var template = e.Template;
      
      if (template is not null)
      {
        try
        {
          var code = template.CreateCode();
          if (code.Language.Capabilities.EditorKind == EditorKind.SelfEditing)
          {
            code.Edit<Control>(ActiveOptions.GetEditorOptions(), ActiveOptions.GetEditorTheme());
          }
          else
          {
            ActiveState.AddCode(code, AddOptions.Default);
          }
        }
        catch (Exception ex)
        {
          RhinoCode.Logger.Error($"Error opening code from editor link | {ex}");
          NotifyError("Error opening script");
        }
      }
    }

    /// <summary>
    /// An expanded error opens the terminal tray by running the toggle command with true.
    /// </summary>
    private void OnEditorsErrorExpanded(object sender, EditorContextErrorExpandedArgs e)
    {
      var toggleTerm = ActiveCommands.Find<ToggleTerminalTrayCommand>();
      toggleTerm.Execute(new EditorLayoutToggleArgs(true));
    }

    private void OnEditorsEditContextChanged(object sender, EventArgs e)
    {
      ActiveState.Refresh();
    }

    #endregion

    #region Diagnostic Events and Handlers

    /// <summary>
    /// Jumps to a diagnostic's position: the code is found in the state by the diagnostic,
    /// activated, and the editor goes to the reference position. Diagnostics without a reference,
    /// or whose code is not in the state, do nothing.
    /// </summary>
    private async void OnConsoleMessagesSelectionChanged(object sender, DiagnosticsTraySelectionChangedArgs e)
    {
      if (e.Diagnostic.HasReference)
      {
        var reference = e.Diagnostic.Reference;

        if (e.Diagnostic.HasReference)
        {
          var targetState = ActiveState.FindCode(e.Diagnostic);
          if (targetState?.Code is { } code)
          {
            ActiveState.ActivateCode(code.Id);

            await Codes.Editors.Goto(code, reference.Position);
          }
        }
      }
    }
    #endregion

    #region Tray Splitters Events

    /// <summary>
    /// Waits for initialisation through Yield, then applies ShowConsole only when the result is
    /// true and the state compares at or above Idling.
    /// </summary>
    private async void OnConsoleSplitterReady()
    {
      if (await Yield())
      {
        if (ActiveState.CurrentState >= EditorState.Idling)
        {
          _consoleSplitter.ToggleTarget(ActiveOptions.ShowConsole);
        }
      }
    }

    /// <summary>
    /// Expand and reduce events write back into the options, so the change is spread through the
    /// options model like any other.
    /// </summary>
    private void OnConsoleSplitterExpanded()
    {
      ActiveOptions.ShowConsole = true;
    }

    private void OnConsoleSplitterReduced()
    {
      ActiveOptions.ShowConsole = false;
    }

    #endregion

    #region Browsers Panel Events

    private async void OnBrowserSplitterReady()
    {
      if (await Yield())
      {
        if (ActiveState.CurrentState >= EditorState.Idling)
        {
          _browserSplitter.ToggleTarget(ActiveOptions.ShowBrowser);
        }
      }
    }

    private void OnBrowserSplitterExpanded()
    {
      ActiveOptions.ShowBrowser = true;
    }

    private void OnBrowserSplitterReduced()
    {
      ActiveOptions.ShowBrowser = false;
    }

    /// <summary>
    /// The five code-holding browser trays share OnBrowserSelectionChanged; Help is handled on its
    /// own because it only previews.
    /// </summary>
    private void OnProjectSelectionChanged(object sender, EventArgs e)
    {
      OnBrowserSelectionChanged(Browser.Project);
    }

    private void OnExplorerSelectionChanged(object sender, EventArgs e)
    {
      OnBrowserSelectionChanged(Browser.Explorer);
    }

    private void OnTemplatesSelectionChanged(object sender, EventArgs e)
    {
      OnBrowserSelectionChanged(Browser.Templates);
    }

    private void OnExamplesSelectionChanged(object sender, EventArgs e)
    {
      OnBrowserSelectionChanged(Browser.Examples);
    }

    private void OnTestsSelectionChanged(object sender, EventArgs e)
    {
      OnBrowserSelectionChanged(Browser.Tests);
    }

    /// <summary>
    /// A help selection that is code opens a preview; any other selection closes the preview.
    /// </summary>
    private void OnHelpSelectionChanged(object sender, EventArgs e)
    {
      if (Browser.Help.TryGetSelectedCode(out ICode code))
      {
        ActiveState.OpenPreview(code);
      }
      else
      {
        ActiveState.ClosePreview();
      }
    }

    /// <summary>
    /// Every branch triggers BrowserSelectionChanged, and a folder selection does only that. A code
    /// selection activates the code if it is already open. Otherwise the latest registered language
    /// for the code decides: a language that requires editing gets a preview, with 500 passed to
    /// OpenCodePreview, and any other or unknown language closes the preview. A non-code selection
    /// closes the preview.
    /// </summary>
    private void OnBrowserSelectionChanged(ICodeBrowser browser)
    {
      // if browser selection is a folder
      if (browser.TryGetSelectedPath(out ProjectPath _))
      {
        ActiveState.Trigger(StateScope.BrowserSelectionChanged);
      }
      // if selection is a code 
      else if (browser.TryGetSelectedCode(out ICode code))
      {
        ActiveState.Trigger(StateScope.BrowserSelectionChanged);

        var targetState = ActiveState.FindCode(code);
        if (targetState != null)
        {
          ActiveState.ActivateCode(targetState.Code.Id);
        }
        else
        {
          // figure out its language..
          var spec = RhinoCode.Languages.QueryRegistered().QueryLatest(code);
          if (spec is not null && EditorKind.RequireEditing == spec.Capabilities.EditorKind)
          {
            try
            {
              // create a preview code
              ActiveState.OpenCodePreview(code, 500);
            }
            catch (Exception e)
            {
              RhinoCode.Logger.Error($"Error previewing code | {e}");
              NotifyError(Localization.LocalizeString("Error previewing code", 527));
            }
          }
          else
          {
            ActiveState.ClosePreview();
          }
        }
      }
      // selection is something, but not a code...
      else
      {
        ActiveState.Trigger(StateScope.BrowserSelectionChanged);
        ActiveState.ClosePreview();
      }
    }

    /// <summary>
    /// A failure while expanding a browser node appears as an error notification with the result
    /// message.
    /// </summary>
    private void OnBrowserExpandError(object sender, ExpandErrorArgs e)
    {
      NotifyError(e.Result.Message);
    }

    /// <summary>
    /// Only search hits whose code is open in the state are navigated to, and focus then goes back
    /// to the search tray.
    /// </summary>
    private void OnSearchSelectionChanged(object sender, EventArgs e)
    {
      var item = Browser.Search.SelectedItem;

      if (item is not null)
      {
        var targetState = ActiveState.FindCode(item.Reference);
        if (targetState is not null and { Code: { } code })
        {
          ActiveState.ActivateCode(code.Id);
          Codes.Editors.GotoFind(code, item.Reference.Position);

          Browser.Search.Focus();
        }
      }
    }

    /// <summary>
    /// The three criteria handlers pass each tray's criteria straight to the state.
    /// </summary>
    private void OnExplorerSearchCriteriaChanged(ExplorerTrayCriteria criteria)
    {
      ActiveState.SetExplorerSearchCriteria(criteria);
    }

    private void OnSearchCriteriaChanged(SearchTrayCriteria criteria)
    {
      ActiveState.SetSearchCriteria(criteria);
    }

    private void OnHelpSearchCriteriaChanged(HelpTrayCriteria criteria)
    {
      ActiveState.SetHelpSearchCriteria(criteria);
    }
    #endregion

    #region Theme Manager Events and Handlers
    /// <summary>
    /// A theme registry change becomes a style change, which reaches styled controls through
    /// UpdateStyle.
    /// </summary>
    private void OnActiveThemeChanged()
    {
      ActiveStyle.TriggerThemeChange();
    }
    #endregion

    #region Watch | Breakpoint | Callstack Control
    
    /// <summary>
    /// Selecting a breakpoint without a code reference sets the active reference to
    /// CodeReference.Empty.
    /// </summary>
    private void OnBreakpointSelectionChanged(DebugBreakpoint breakpoint)
    {
      if (breakpoint is CodeReferenceBreakpoint codeRef)
        ActiveState.ActiveReference = codeRef.Reference;
      else ActiveState.ActiveReference = CodeReference.Empty;
    }

    /// <summary>
    /// Watch expressions are stored on the active code's debug controls; with no active code or no
    /// debug controls they are dropped.
    /// </summary>
    private void OnConsoleWatchExpressionsChanged()
    {
      var code = ActiveState.ActiveCode?.Code;
      if (code is { HasDebugControls: true })
        code.DebugControls.Expressions.Set(Console.VariableWatch.DebugView.GetExpressions());
    }

    /// <summary>
    /// A null frame becomes ExecFrame.Empty, so this handler never sets ActiveExecFrame to null.
    /// </summary>
    private void OnCallStackSelectionChanged(ExecThread _, ExecFrame frame)
    {
      ActiveState.ActiveExecFrame = frame ?? ExecFrame.Empty;
    }

    /// <summary>
    /// Toggles whether the context is in the active code's locked set; with no active code nothing
    /// happens.
    /// </summary>
    private void OnCallStackLockToggled(ContextIdentity contextId)
    {
      var targetState = ActiveState.ActiveCode;
      if (targetState is not null)
      {
        if (targetState.LockedContexts.Contains(contextId))
          targetState.LockedContexts.Remove(contextId);
        else targetState.LockedContexts.Add(contextId);
      }
    }

    #endregion

    #region Upside Down Context Events
    /// <summary>
    /// Dismissing the UpsideDown panel returns to the editor layout.
    /// </summary>
    private void OnUpsideDownDismissed(object sender, EventArgs e)
    {
      ShowEditor();
    }
    #endregion
    #endregion
  }
}
