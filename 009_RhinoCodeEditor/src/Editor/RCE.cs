using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Eto.Drawing;
using Eto.Forms;
using RhinoCodeEditor.Commands;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Debugger.Views;
using RhinoCodeEditor.Dialogs;
using RhinoCodeEditor.Editor.Commands;
using RhinoCodeEditor.Editor.Dialogs;
using RhinoCodeEditor.Editor.Menus;
using RhinoCodeEditor.Editor.Panels;
using RhinoCodeEditor.Editor.Panels.Browsers;
using RhinoCodeEditor.Editor.Panels.Consoles;
using RhinoCodeEditor.Editor.Panels.Splitters;
using RhinoCodeEditor.Extensions;
using RhinoCodeEditor.Forms;
using RhinoCodeEditor.Themes;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Serialization.Json;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Storage.Local;
using Bitmap = Eto.Drawing.Bitmap;
using App = Eto.Forms.Application;
using Label = Eto.Forms.Label;
using Localization = Rhino.UI.Localization;
using ProgressChangedEventArgs = Rhino.Runtime.Code.ProgressChangedEventArgs;

namespace RhinoCodeEditor.Editor
{
  sealed partial class RCE : BaseForm,
    ICommandsControl,
    IOptionsControl,
    IStatedControl,
    IStyledControl,
    INotifyPropertyChanged
  {
    /// <summary>
    /// Context id used to pause the platforms while packages restore.
    /// </summary>
    private static readonly Guid s_pauseCtxId;

    /// <summary>
    /// Guards BeginRestoreProgress and EndRestoreProgress so each pause is matched by one resume.
    /// </summary>
    private bool _isRestoring = false;
    /// <summary>
    /// Off while UpdateStyle applies a stored window geometry, so those moves are not written back
    /// into the style.
    /// </summary>
    private bool _recordWindow;
    /// <summary>
    /// Language specs needed before the workspace opens; they are shown on the UpsideDown panel
    /// while initializing.
    /// </summary>
    private readonly HashSet<LanguageSpec> _required = [];
    /// <summary>
    /// Ids of languages still loading; they are added and removed only under _waitingLock.
    /// </summary>
    private readonly HashSet<LanguageIdentity> _waitings = [];
    private readonly object _waitingLock = new object();
    /// <summary>
    /// Backs Yield(); handlers that must wait for initialisation await its task.
    /// </summary>
    private readonly TaskCompletionSource<bool> _isInitd = new TaskCompletionSource<bool>();
    /// <summary>
    /// Id of the last change each RCE-level handler passed on, used to skip repeats.
    /// </summary>
    private Guid _lastCommandChangeId;
    private Guid _lastOptionsChangeId;
    private Guid _lastStateChangeId;
    private Guid _lastStyleChangeId;
    /// <summary>
    /// Gates all forwarding in the control-level Update* overloads.
    /// </summary>
    private bool EnableBindings;
    private DualBinding<object> _commandsBinding;
    private DualBinding<object> _optionsBinding;
    private DualBinding<object> _stateBinding;
    private DualBinding<object> _styleBinding;

    #region Editor Control List and Control Bindings

    #region Editor Actions List

    public delegate void ActionStackHandler(ActionStack stack);

    /// <summary>
    /// Undo and redo history in which a new push clears redo. A failing undo or redo leaves both
    /// stacks as they were, because the action moves only after it succeeds.
    /// </summary>
    public class ActionStack
    {
      /// <summary>
      /// 50 is only the initial capacity; the stacks are not bounded.
      /// </summary>
      private readonly Stack<ICommandAction> _undoStack = new Stack<ICommandAction>(50);
      private readonly Stack<ICommandAction> _redoStack = new Stack<ICommandAction>(50);

      public bool Enabled { get; set; } = true;

      public event ActionStackHandler Changed;

      public int UndoCount => _undoStack.Count;

      public int RedoCount => _redoStack.Count;

      public ActionIdentity PeekUndo()
      {
        if (_undoStack.Count <= 0)
          return ActionIdentity.None;

        return _undoStack.Peek().Id;
      }

      public ActionIdentity PeekRedo()
      {
        if (_redoStack.Count <= 0)
          return ActionIdentity.None;

        return _redoStack.Peek().Id;
      }

      public void UndoLast(RCE rce)
      {
        if (_undoStack.Count <= 0)
          return;

        try
        {
          var action = _undoStack.Peek();
          action.Undo(rce);

          _undoStack.Pop();
          _redoStack.Push(action);

          OnStackChanged();
        }
        catch (Exception e)
        {
          RhinoCode.Logger.Error($"Error in undo | {e}");
          rce.NotifyError(e.Message);
        }
      }

      public void RedoLast(RCE rce)
      {
        if (_redoStack.Count <= 0)
          return;

        try
        {
          var action = _redoStack.Peek();
          action.Redo(rce);

          _undoStack.Push(action);
          _redoStack.Pop();

          OnStackChanged();
        }
        catch (Exception e)
        {
          RhinoCode.Logger.Error($"Error in redo | {e}");
          rce.NotifyError(e.Message);
        }
      }

      public void Push(ICommandAction action)
      {
        if (action == null)
          throw new ArgumentNullException("action");

        // While disabled, pushes are dropped, but null still throws.
        if (!Enabled)
          return;

        _undoStack.Push(action);
        _redoStack.Clear();

        OnStackChanged();
      }

      /// <summary>
      /// Clearing does not raise Changed.
      /// </summary>
      public void Clear()
      {
        _undoStack.Clear();
        _redoStack.Clear();
      }

      protected void OnStackChanged()
      {
        Changed?.Invoke(this);
      }
    }

    /// <summary>
    /// Keeps one ActionStack per open code, keyed by code id, and raises its own Changed after work
    /// on any of them; actions for an unknown code id are dropped.
    /// </summary>
    public sealed class EditorActionStack : ActionStack
    {
      private readonly Dictionary<Guid, ActionStack> _codeActions = new Dictionary<Guid, ActionStack>();

      public ActionIdentity PeekUndo(Guid id)
      {
        if (_codeActions.TryGetValue(id, out var actionStack))
          return actionStack.PeekUndo();

        return ActionIdentity.None;
      }

      public ActionIdentity PeekRedo(Guid id)
      {
        if (_codeActions.TryGetValue(id, out var actionStack))
          return actionStack.PeekRedo();

        return ActionIdentity.None;
      }

      public void UndoLast(RCE rce, Guid id)
      {
        if (_codeActions.TryGetValue(id, out var actionStack))
        {
          actionStack.UndoLast(rce);

          OnStackChanged();
        }
      }

      public void RedoLast(RCE rce, Guid id)
      {
        if (_codeActions.TryGetValue(id, out var actionStack))
        {
          actionStack.RedoLast(rce);

          OnStackChanged();
        }
      }

      /// <summary>
      /// The inner stack's own Changed has no subscriber, so only this outer event reaches
      /// OnActionsChanged.
      /// </summary>
      public void Push(ICodeCommandAction action)
      {
        if (_codeActions.TryGetValue(action.CodeId, out var actionStack))
        {
          actionStack.Push(action);

          OnStackChanged();
        }
      }

      /// <summary>
      /// Each added code gets a new empty stack, replacing any stack already held for that id;
      /// removed codes lose theirs.
      /// </summary>
      public void UpdateCodeActions(IStateChange change)
      {
        bool changed = false;

        var added = change.AddedCodes;
        foreach (var codeState in added)
        {
          changed = true;

          _codeActions[codeState.Code.Id] = new ActionStack();
        }

        var removed = change.RemovedCodes;
        foreach (var codeState in removed)
        {
          changed = true;

          _codeActions.Remove(codeState.Code.Id);
        }

        if (changed)
          OnStackChanged();
      }
    }

    public EditorActionStack Actions { get; }

    public void InitActions()
    {
      Actions.Changed += OnActionsChanged;
    }

    public void DeInitActions()
    {
      Actions.Changed -= OnActionsChanged;
    }

    /// <summary>
    /// Any history change becomes an ActionsChanged state trigger, so undo and redo commands
    /// refresh through the state path.
    /// </summary>
    private void OnActionsChanged(ActionStack stack)
    {
      ActiveState?.Trigger(StateScope.ActionsChanged);
    }
    #endregion

    /// <summary>
    /// A flag in the widget's property bag, so InitBindings binds a control only once even when
    /// called again.
    /// </summary>
    private static bool GetStyleState(BindableWidget c) => c.Properties.Get<bool>("is_style_applied");

    private static void SetStyleState(BindableWidget c) => c.Properties.Set("is_style_applied", true);

    #region Controls Binding | Painting

    /// <summary>
    /// A control that implements several interfaces gets one binding per interface. Each binding
    /// links the RCE Active* property to the control-level Update* overload, so a PropertyChanged
    /// for that property reaches the control.
    /// </summary>
    private void InitControlBindings<T>(T control) where T : BindableWidget
    {
      if (control is ICommandsControl)
        control.Bind(
          Binding.Delegate<ICommandsControl, ICommands>(getValue: null, setValue: UpdateCommands),
          Binding.Property<RCE, ICommands>(this, rce => rce.ActiveCommands));

      if (control is IOptionsControl)
        control.Bind(
          Binding.Delegate<IOptionsControl, IOptions>(getValue: null, setValue: UpdateOptions),
          Binding.Property<RCE, IOptions>(this, rce => rce.ActiveOptions));

      if (control is IStatedControl)
        control.Bind(
          Binding.Delegate<IStatedControl, IState>(getValue: null, setValue: UpdateState),
          Binding.Property<RCE, IState>(this, rce => rce.ActiveState));

      if (control is IStyledControl)
        control.Bind(
          Binding.Delegate<IStyledControl, IStyle>(getValue: null, setValue: UpdateStyle),
          Binding.Property<RCE, IStyle>(this, rce => rce.ActiveStyle));
    }

    private void InitBindings<T>(T control) where T : BindableWidget
    {
      if (!GetStyleState(control))
        InitControlBindings(control);

      SetStyleState(control);
    }

    private void DeInitBindings()
    {
      Styles.Clear();
    }

    /// <summary>
    /// Rebinds the options, state and style trigger properties to the RCE-level handlers; it must
    /// follow ChangeWorkspace, which unbinds the old bindings and replaces the models.
    /// </summary>
    private void UpdateBindings()
    {
      _optionsBinding = this.Bind(
        Binding.Delegate<RCE, object>(getValue: null, setValue: UpdateOptions),
        Binding.Property<RCE, object>(this, rce => rce.ActiveOptions.TriggerProperty),
        DualBindingMode.OneWay);

      _stateBinding = this.Bind(
        Binding.Delegate<RCE, object>(getValue: null, setValue: UpdateState),
        Binding.Property<RCE, object>(this, rce => rce.ActiveState.TriggerProperty),
        DualBindingMode.OneWay);

      _styleBinding = this.Bind(
        Binding.Delegate<RCE, object>(getValue: null, setValue: UpdateStyle),
        Binding.Property<RCE, object>(this, rce => rce.ActiveStyle.TriggerProperty),
        DualBindingMode.OneWay);
    }

    #endregion

    #region ICommands Interface

    public ICommands ActiveCommands { get; private set; }

    CommandsScope ICommandsControl.CommandScope => CommandsScope.Editor;

    /// <summary>
    /// The form needs no command-driven update of its own.
    /// </summary>
    void ICommandsControl.UpdateCommands(RCE _)
    {
    }

    private void InitCommands()
    {
      // Commands live as long as the form and are not replaced per workspace, so their binding is
      // made once here.
      ActiveCommands = new RCECommands(this);

      _commandsBinding = this.Bind(
        Binding.Delegate<RCE, object>(getValue: null, setValue: UpdateCommands),
        Binding.Property<RCE, object>(this, rce => rce.ActiveCommands.TriggerProperty),
        DualBindingMode.OneWay);

      (this as ICommandsControl).UpdateCommands(this);
    }

    private void DeInitCommands()
    {
      _commandsBinding?.Unbind();

      if (ActiveCommands == null)
        return;

      ActiveCommands.Dispose();
      ActiveCommands = null;
    }

    #endregion

    #region IOptions Interface

    public IOptions ActiveOptions { get; private set; }

    OptionsScope IOptionsControl.OptionsScope => OptionsScope.Editor;

    /// <summary>
    /// An options change applies the browser and console visibility to the splitters again.
    /// </summary>
    void IOptionsControl.UpdateOptions(RCE _)
    {
      UpdateSplitterStates();
    }

    private void UpdateSplitterStates()
    {
      _browserSplitter.ToggleTarget(ActiveOptions.ShowBrowser);
      _consoleSplitter.ToggleTarget(ActiveOptions.ShowConsole);
    }
    #endregion

    #region IState Interface

    public IState ActiveState { get; private set; }
    StateScope IStatedControl.StateScope => StateScope.Editor;

    /// <summary>
    /// Runs on each state change in the Editor scope. Any pending restore pause ends first, so
    /// another RestoringCode change resumes and then pauses again. The Busy state disables the
    /// form, and every other state enables it again.
    /// </summary>
    void IStatedControl.UpdateState(RCE _1)
    {
      var state = ActiveState;
      var ic = state.CurrentChange;

      var cs = state.ActiveCode?.Code;

      // updates actions
      Actions.UpdateCodeActions(ActiveState.CurrentChange);

      EndRestoreProgress();

      if (EditorState.Busy == state.CurrentState)
        Enabled = false;
      else if (!Enabled)
        Enabled = true;

      switch (state.CurrentState)
      {
        case EditorState.Initializing:
        {
          // While initializing, neither splitter can split, and the UpsideDown panel tracks the
          // progress of the required languages.
          _browserSplitter.CanSplit = false;
          _consoleSplitter.CanSplit = false;

          ShowUpsideDown(GetRequiredLanguages(), true);
          break;
        }
        case EditorState.Idling:
        {
          _browserSplitter.CanSplit = true;
          // When idle, the console cannot be split, the codes side shows only when a preview
          // exists, and removing a code hides the console.
          _consoleSplitter.CanSplit = false;

          RecoverFromMinimize();
          ShowEditor(state.HasPreview);

          // updates console visibility
          if (ic.RemovedCodes.Any())
            ActiveOptions.ShowConsole = false;

          break;
        }
        case EditorState.EditingCode:
        {
          _browserSplitter.CanSplit = true;
          _consoleSplitter.CanSplit = true;

          RecoverFromMinimize();
          ShowEditor(true);

          // When diagnostics were reset for the active code, and its language can diagnose with
          // diagnostics turned on in the options, the diagnostics tray shows progress.
          if (ic.Code.DiagnosticsReset && cs is not null)
          {
            var c = cs;
            var ls = c.Language.Support;

            if (ls is not null && ls.Capabilities.CanDiagnose &&
                ActiveOptions.GetEditorOptions(c.Language.Id).Diagnostics == true)
              Console.Diagnostics.BeginDiagnoseProgress();
          }
          break;
        }
        case EditorState.RestoringCode:
        {
          BeginRestoreProgress(cs);
          break;
        }
        // MinimizeOnExecute is started without await, so its 200 ms delay runs on while this
        // method returns.
        case EditorState.PlayingCode:
        case EditorState.ProfilingCode:
        {
          // start the timer, minimize the window after timeout
          MinimizeOnExecute();
          break;
        }
        case EditorState.DebuggingCode:
        {
          // Attaching the debugger shows the console and starts minimize-on-execute, and pausing
          // brings the window back.
          if (DebuggerStateChange.Attached == ic.Code.DebuggerChange)
          {
            ActiveOptions.ShowConsole = true;
          }

          if (DebuggerStateChange.Paused == ic.Code.DebuggerChange)
          {
            // display editor
            RecoverFromMinimize();
          }
          else if (DebuggerStateChange.Attached == ic.Code.DebuggerChange)
          {
            // minimize window on execution if pausing is enable
            MinimizeOnExecute();
          }

          break;
        }
      }
    }

    /// <summary>
    /// Disables the form and pauses every platform with a message naming the code: its title, else
    /// its Uri endpoint title, else Code.DefaultTitle.
    /// </summary>
    private void BeginRestoreProgress(Code code)
    {
      if (_isRestoring)
        return;

      _isRestoring = true;
      Enabled = false;

      var pauseMessage = Localization.LocalizeString("Restoring Packages", 582);
      var progressTitle = code?.Title;

      if (string.IsNullOrWhiteSpace(progressTitle))
      {
        progressTitle = code?.Uri is { } uri ? uri.GetEndpointTitle() : Code.DefaultTitle;
      }

      pauseMessage += $" ({progressTitle})";

      RhinoCode.Platforms.Pause(new(s_pauseCtxId, pauseMessage));
    }

    private void EndRestoreProgress()
    {
      if (!_isRestoring)
        return;

      Enabled = true;
      _isRestoring = false;

      RhinoCode.Platforms.Resume();
    }
    #endregion

    #region IStyle Interface

    public IStyle ActiveStyle { get; private set; }
      
    StyleScope IStyledControl.StyleScope => StyleScope.Editor;

    /// <summary>
    /// Applies a stored window geometry. _recordWindow stays off meanwhile, so the size and
    /// location events raised by these setters are not written back into the style.
    /// </summary>
    void IStyledControl.UpdateStyle(RCE _)
    {
      _prompt?.UpdateTheme();

      _browserSplitter?.UpdateTheme();
      _consoleSplitter?.UpdateTheme();

      var win = ActiveStyle.Window;
      if (win is not null && win != WorkspaceEditorWindow.Empty)
      {
        var size = win.GetBoundedWindow(this);

        if (size != WorkspaceEditorWindow.Empty)
        {
          _recordWindow = false;

          SetClientSize(size.Size);
          Location = size.Location;

          _recordWindow = true;
        }
      }
    }

    protected override void OnLocationChanged(EventArgs e)
    {
      base.OnLocationChanged(e);

      if (Visible)
      {
        SetWindow();
      }
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);

      if (Visible)
      {
        SetWindow();
      }
    }

    /// <summary>
    /// Records the current bounds into the style unless no style is set yet or recording is paused.
    /// </summary>
    private void SetWindow()
    {
      if (ActiveStyle == null)
        return;

      if (_recordWindow)
        ActiveStyle.Window = new WorkspaceEditorWindow(this);
    }
    #endregion

    #region INotifyPropertyChanged Interface

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string memberName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }
    #endregion
    #endregion

    #region Workspace Management | Languages Management

    /// <summary>
    /// The form is disabled while the models are swapped and rebound; the final Refresh pushes the
    /// new state to all controls.
    /// </summary>
    public void OpenWorkspace(Workspace workspace)
    {
      Enabled = false;

      ChangeWorkspace(workspace);
      UpdateBindings();

      Enabled = true;

      ActiveState.Refresh();
    }

    /// <summary>
    /// Closing opens a new workspace borrowed for this editor.
    /// </summary>
    public void CloseWorkspace()
    {
      OpenWorkspace(BorrowWorkspace(LaunchOptions.Id));
    }

    public IEnumerable<LanguageSpec> GetRequiredLanguages()
    {
      foreach (var requirement in _required)
        yield return requirement;
    }

    /// <summary>
    /// Embedded editors always start with a blank workspace. Otherwise the editor's last workspace
    /// is reused when it is not open elsewhere and all its languages are ready. When some are not
    /// ready, a blank workspace that keeps the old style is used while they load. Without a
    /// reusable workspace, readiness of the launch language decides in the same way.
    /// </summary>
    private void InitWorkspace()
    {
      if (LaunchOptions.PreLoadLanguages)
        _required.Add(LaunchOptions.LanguageSpec);

      Workspace workspace;
      if (!LaunchOptions.Embedded)
      {
        var oldWorkspace = GetEditorWorkspace(LaunchOptions.Id);

        if (oldWorkspace != null && !IsWorkspaceBorrowed(oldWorkspace.Id))
        {
          _required.UnionWith(QueryLanguageSpecs(oldWorkspace));

          LoadLanguages(_required);

          // AreLanguagesReady also subscribes to the languages still loading, so
          // InitWorkspaceOnLanguagesReady opens the real workspace once the last one reports
          // ready.
          if (AreLanguagesReady(_required))
          {
            workspace = oldWorkspace;
            BorrowWorkspace(LaunchOptions.Id, oldWorkspace.Id);
          }
          else
          {
            workspace = new Workspace();
            workspace.Style = oldWorkspace.Style;
          }
        }
        else
        {
          _required.Add(LaunchOptions.LanguageSpec);
          LoadLanguages(_required);

          if (AreLanguagesReady(LaunchOptions.LanguageSpec))
          {
            workspace = BorrowWorkspace(LaunchOptions.Id);
          }
          else
          {
            workspace = new Workspace();
          }
        }
      }
      else
      {
        workspace = new Workspace();
      }

      ChangeWorkspace(workspace);
    }

    /// <summary>
    /// Called from OnLanguageStatusChanged under _waitingLock. It borrows the workspace at once but
    /// opens it on the UI thread only after Yield completes with true.
    /// </summary>
    private void InitWorkspaceOnLanguagesReady()
    {
      Workspace workspace;

      var oldWorkspace = GetEditorWorkspace(LaunchOptions.Id);
      if (oldWorkspace != null && !IsWorkspaceBorrowed(oldWorkspace.Id))
      {
        workspace = oldWorkspace;

        BorrowWorkspace(LaunchOptions.Id, oldWorkspace.Id);
      }
      else
      {
        workspace = BorrowWorkspace(LaunchOptions.Id);
      }

      App.Instance.InvokeAsync(async () =>
      {
        if (await Yield())
        {
          // request UI on UI thread
          OpenWorkspace(workspace);
        }
      });
    }

    /// <summary>
    /// Old models return their workspace before the configs are stored and the new models are
    /// built, and old ones are disposed only after their replacements exist. Each trigger binding
    /// is unbound before its model is replaced, so the old model stops driving the handlers. null
    /// gives a new blank workspace.
    /// </summary>
    private void ChangeWorkspace(Workspace workspace = null)
    {
      Actions.Clear();

      // workspace will return when updated
      {
        var oldWorkspace = ActiveWorkspaceId;

        var oldOptions = ActiveOptions;
        var oldState = ActiveState;
        var oldStyle = ActiveStyle;

        oldOptions?.ReturnWorkspace();
        oldState?.ReturnWorkspace();
        oldStyle?.ReturnWorkspace();

        // set and prepares for perspective new workspace...
        StoreConfigs();
        workspace ??= new Workspace();

        ActiveWorkspaceId = workspace.Id;
        _optionsBinding?.Unbind();
        ActiveOptions = new RCEOptions(this, workspace);
        _stateBinding?.Unbind();
        ActiveState = new RCEState(this, workspace);
        _styleBinding?.Unbind();
        ActiveStyle = new RCEStyle(this, workspace);

        oldOptions?.Dispose();
        oldState?.Dispose();
        oldStyle?.Dispose();

        ReturnWorkspace(oldWorkspace);
      }
    }

    /// <summary>
    /// Project languages come first, then each code's language; duplicates are not removed here.
    /// </summary>
    private IEnumerable<LanguageSpec> QueryLanguageSpecs(Workspace workspace)
    {
      if (workspace.State.Project is { } projectUri &&
          RhinoCode.ProjectServers.TryCreateProject(projectUri, out var project))
      {
        foreach (var spec in project.QueryLanguageSpecs())
          yield return spec;
      }

      foreach (var spec in workspace.State.Codes.Select(c => c.LanguageSpec))
        yield return spec;
    }

    private void LoadLanguages(IEnumerable<LanguageSpec> specs)
    {
      if (LaunchOptions.LanguageLoadReporter is not null)
        RhinoCode.Languages.WaitLoadComplete(specs, LaunchOptions.LanguageLoadReporter);
      else
        RhinoCode.Languages.WaitLoadComplete(specs);
    }

    private void LoadLanguages(LanguageSpec spec)
    {
      if (LaunchOptions.LanguageLoadReporter is not null)
        RhinoCode.Languages.WaitLoadComplete(spec, LaunchOptions.LanguageLoadReporter);
      else
        RhinoCode.Languages.WaitLoadComplete(spec);
    }

    /// <summary>
    /// Ready means _waitings is empty after the not-ready languages are added, so ids added earlier
    /// and still waiting count too.
    /// </summary>
    private bool AreLanguagesReady(IEnumerable<LanguageSpec> specs)
    {
      var waitings = specs
        .SelectMany(spec => RhinoCode.Languages
          .WherePasses(spec)
          .WherePasses((l) => !l.Status.IsReady))
        .ToHashSet()
        .ToArray();

      BeginLanguageStatusChanged(waitings);

      return !_waitings.Any();
    }

    private bool AreLanguagesReady(LanguageSpec spec)
    {
      var waitings = RhinoCode.Languages
        .WherePasses(spec)
        .WherePasses((l) => !l.Status.IsReady)
        .ToHashSet()
        .ToArray();

      BeginLanguageStatusChanged(waitings);

      return !_waitings.Any();
    }

    private void BeginLanguageStatusChanged(ILanguage[] waitings)
    {
      lock (_waitingLock)
      {
        foreach (var waiting in waitings)
        {
          _waitings.Add(waiting.Id);
          waiting.Status.StatusChanged += OnLanguageStatusChanged;
        }
      }
    }

    /// <summary>
    /// Unsubscribes a language once it is ready; removing the last waiting id opens the workspace.
    /// </summary>
    private void OnLanguageStatusChanged(ILanguage waiting, ProgressChangedEventArgs _)
    {
      if (waiting.Status.IsReady)
      {
        waiting.Status.StatusChanged -= OnLanguageStatusChanged;

        lock (_waitingLock)
        {
          _waitings.Remove(waiting.Id);

          if (_waitings.Count == 0)
            InitWorkspaceOnLanguagesReady();
        }
      }
    }

    /// <summary>
    /// Detaches from every language, then ChangeWorkspace with no argument returns the current
    /// workspace and puts a blank one in its place.
    /// </summary>
    private void DeInitWorkspace()
    {
      foreach (var language in RhinoCode.Languages)
        language.Status.StatusChanged -= OnLanguageStatusChanged;

      ChangeWorkspace();
    }

    /// <summary>
    /// Completes with _isInitd's result; callers act only when it is true.
    /// </summary>
    private Task<bool> Yield() => _isInitd.Task;
    #endregion

    public event EventHandler<EventArgs> HideOnClosed;

    public static Version RCEVersion { get; } = Assembly.GetExecutingAssembly().GetName().Version;

    public Guid ActiveWorkspaceId { get; private set; }

    public CodeEditorLaunchOptions LaunchOptions { get; }

    public bool HideOnClose { get; set; }

    #region Show Hide Focus Api

    /// <summary>
    /// Splitter visibility is applied after the show has been processed, through AsyncInvoke.
    /// </summary>
    public new void Show()
    {
      base.Show();

      App.Instance.AsyncInvoke(() =>
      {
        UpdateSplitterStates();
      });

      ActiveState.Refresh();
    }

    /// <summary>
    /// Does nothing before the form has loaded.
    /// </summary>
    public void Focus()
    {
      if (Loaded)
      {
        Visible = true;
        BringToFront();
      }
    }

    public new void BringToFront()
    {
      if (Loaded)
      {
        base.BringToFront();
        ActiveState.Refresh();
      }
    }

    public new void Hide()
    {
      Visible = false;
    }
    #endregion

    #region Event Overrides

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);

      switch (e.Key)
      {
        case Keys.Escape: ActiveState.DismissNotification(); break;
      }
    }

    /// <summary>
    /// Ends debugging, then lets a bound close command cancel the close. With HideOnClose the close
    /// is cancelled and the form is hidden asynchronously; otherwise the form shuts down.
    /// </summary>
    protected override async void OnClosing(CancelEventArgs e)
    {
      ActiveState.TriggerEndDebug();

      var closeEditor = ActiveCommands.Find<CloseEditorCommand>();
      if (closeEditor.HasBoundCommand)
      {
        var args = new CommandArgs();

        await closeEditor.BoundCommand.ExecuteWithArgs(this, args);

        if (args.Cancel)
        {
          e.Cancel = true;
          return;
        }
      }

      if (HideOnClose)
      {
        HideOnClosed?.Invoke(this, new EventArgs());

        App.Instance.InvokeAsync(Hide);
        e.Cancel = true;

        return;
      }

      Visible = false;
      ShutDown();
    }

    /// <summary>
    /// Disposing also runs ShutDown.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
        ShutDown();

      base.Dispose(disposing);
    }
    #endregion

    #region Window Setup
    /// <summary>
    /// Launch options override each dimension on its own; a missing one falls back to the default
    /// style window size or the theme minimum.
    /// </summary>
    private void SetClientSize()
    {
      var size = new Size(
        LaunchOptions.StartSize?.Width ?? RCEStyle.DefaultStyle.Window.Size.Width,
        LaunchOptions.StartSize?.Height ?? RCEStyle.DefaultStyle.Window.Size.Height);

      var minSize = new Size(
        LaunchOptions.MinimumSize?.Width ?? Theme.WindowMinimumSize.Width,
        LaunchOptions.MinimumSize?.Height ?? Theme.WindowMinimumSize.Height);

      SetClientSize(size, minSize);
    }

    /// <summary>
    /// CenterOnParent wins when there is an owner window; otherwise StartLocation is used if set.
    /// </summary>
    private void SetLocation()
    {
      if (LaunchOptions.CenterOnParent == true)
      {
        if (Owner is Window owner)
        {
          Location = owner.Bounds.AtCenter(ClientSize);
          return;
        }
      }

      if (LaunchOptions.StartLocation is { } p)
        Location = p;
    }

    #endregion

    #region  ShutDown
    /// <summary>
    /// Only executioner errors are reported, against the active code: code.Throw builds the execute
    /// exception, which is shown as a platform error, and the window is brought forward.
    /// </summary>
    private void OnPlatformErrored(IPlatform platform, PlatfromErrorArgs args)
    {
      if (PlatfromErrorSource.Executioner == args.Source)
      {
        var code = ActiveState.ActiveCode?.Code;
        if (code is not null)
        {
          if (code.Throw(new RunContext(false, false), args.Exception) is { } exec)
          {
            RhinoCode.Logger.Error($"Platform display error occured | {exec}");

            NotifyExecuteError(code, ContextIdentity.Empty, exec, true);
            BringToFront();
          }
        }
      }
    }

    /// <summary>
    /// When no platform is ready any more, the editor closes and shuts down.
    /// </summary>
    private void OnPlatformShutdown(IPlatform platform)
    {
      platform.Errored -= OnPlatformErrored;
      platform.Unloaded -= OnPlatformShutdown;

      if (!RhinoCode.Platforms.WherePasses(p => p.Status.IsReady).Any())
      {
        Close();
        ShutDown();
      }
    }

    /// <summary>
    /// Undoes setup in order: workspace, layout events, bindings, layout, commands, actions, then
    /// theme and platform handlers; platform handlers are removed only when not embedded.
    /// </summary>
    private void ShutDown()
    {
      DeInitWorkspace();

      DeInitLayoutEvents();
      DeInitBindings();
      DeInitLayout();

      DeInitCommands();
      DeInitActions();

      ThemeRegistry.ActiveThemeChanged -= OnActiveThemeChanged;

      if (!LaunchOptions.Embedded)
      {
        foreach (var platform in RhinoCode.Platforms)
        {
          platform.Errored -= OnPlatformErrored;
          platform.Unloaded -= OnPlatformShutdown;
        }
      }
    }
    #endregion
  }
}
