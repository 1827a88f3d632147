/*
 * Provides the form's feedback and input helpers: notifications, waits for language readiness,
 * message boxes and questions, command and value pickers, selection of storage sites, platforms
 * and project servers, and saving screen captures. Every notification is written to
 * ActiveState.ActiveNotification, so it replaces the one shown before. Each selector wraps its
 * candidates in PromptItems that record their own selection. The caller shows a picker prompt,
 * awaits its Yield and then reads the first selected item. The selection helpers skip the picker
 * when there are zero or one candidates.
 */
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Dialogs;
using RhinoCodeEditor.Editor.Commands;
using RhinoCodeEditor.Editor.Dialogs;
using RhinoCodeEditor.Editor.Panels;
using RhinoCodeEditor.Editor.Panels.Splitters;
using RhinoCodeEditor.Extensions;
using RhinoCodeEditor.Themes;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Projects;
using Rhino.Runtime.Code.Storage;

using App = Eto.Forms.Application;
using Label = Eto.Forms.Label;
using Localization = Rhino.UI.Localization;

namespace RhinoCodeEditor.Editor
{
  partial class RCE
  {

    #region Private Variables
    /// <summary>
    /// Created on the first PromptCommands call and hidden rather than closed, so the same instance
    /// is reused; DeInitLayout closes it.
    /// </summary>
    private EditorCommandPrompt _prompt;
    #endregion

    #region Layout Setup and Init

    public DashboardPanel Dashboard { get; private set; }

    public CodesPanel Codes { get; private set; }

    public ConsolePanel Console { get; private set; }

    /// <summary>
    /// Starts as Empty, so the first ShowEditor or ShowUpsideDown always builds the content.
    /// </summary>
    private EditorUpsideDownState _boardState = EditorUpsideDownState.Empty;

    /// <summary>
    /// Tells whether a pending minimize-on-execute should still minimize; it defaults to BeVisible.
    /// </summary>
    private MOEState _moeState;

    enum EditorUpsideDownState
    {
      Empty,
      ShowingUpsideDown,
      ShowingEditor
    }

    private enum MOEState
    {
      BeVisible,
      BeMinimized
    }
    #endregion

    #region Layout Events

    #region States and Styles | Collecting Notifications

    #region Basic Notifications
    /// <summary>
    /// The Show* methods pass true as the third notification argument while the Notify* methods
    /// omit it; otherwise each pair sets the same message and kind.
    /// </summary>
    public void ShowOk(string message)
    {
      ActiveState.ActiveNotification = new(message, ControlBoardMessageKind.Ok, true);
    }

    public void ShowInfo(string message)
    {
      ActiveState.ActiveNotification = new(message, ControlBoardMessageKind.Information, true);
    }

    public void ShowWarning(string message)
    {
      ActiveState.ActiveNotification = new(message, ControlBoardMessageKind.Warning, true);
    }

    public void ShowError(string message)
    {
      ActiveState.ActiveNotification = new(message, ControlBoardMessageKind.Error, true);
    }

    public void NotifyOk(string message)
    {
      ActiveState.ActiveNotification = new(message, ControlBoardMessageKind.Ok);
    }

    public void NotifyInfo(string message)
    {
      ActiveState.ActiveNotification = new(message, ControlBoardMessageKind.Information);
    }

    /// <summary>
    /// Tells that a command's work is not done yet.
    /// </summary>
    public void NotifyWIP(string message)
    {
      // Appends a fixed suffix to the message and shows it as information.
      ActiveState.ActiveNotification = new($"{message} not available yet", ControlBoardMessageKind.Information);
    }

    public void NotifyWarning(string message)
    {
      ActiveState.ActiveNotification = new(message, ControlBoardMessageKind.Warning);
    }

    public void NotifyError(string message)
    {
      ActiveState.ActiveNotification = new(message, ControlBoardMessageKind.Error);
    }

    /// <summary>
    /// A LanguageIdentity spec shows its title, and any other spec shows its ToString text.
    /// </summary>
    public void NotifyMissingLanguage(LanguageSpec spec)
    {
      string title = spec is LanguageIdentity lo ? lo.GetTitle() : spec.ToString();

      NotifyError(string.Format(LOC.STR("Can not find language \"{0}\""), title));
    }
    #endregion

    #region CodeNotifications
    /// <summary>
    /// A corrupt environment produces an ErrorNotification tied to the context, asking to restart
    /// the host process; any other restore error shows only its message. code is not read.
    /// </summary>
    public void NotifyRestoreError(Code code, ContextIdentity contextId, Exception restoreEx)
    {
      if (restoreEx is CorruptEnvironException cor)
      {
        string message = 
          $"Corrupt Environment. Restart {LaunchOptions.EditorHost.ProcessName}";

        ActiveState.ActiveNotification = new ErrorNotification(message, contextId, restoreEx);
        return;
      }
      NotifyError(restoreEx.Message);
    }

    /// <summary>
    /// Null is ignored, and only the first diagnostic is shown, and only when it has a reference;
    /// otherwise no notification is set.
    /// </summary>
    public void NotifyCompileError(Code code, ContextIdentity contextId, CompileException compileEx)
    {
      if (compileEx is null)
        return;

      if (compileEx.Diagnosis.Any())
      {
        var frst = compileEx.Diagnosis.First();
        if (frst.HasReference)
        {
          ActiveState.ActiveNotification = new RunErrorNotification(
            frst.Message,
            contextId,
            frst.Reference,
            ControlBoardMessageKind.Error,
            compileEx);
        }
      }
    }

    /// <summary>
    /// The location comes from the first compile diagnostic when the inner error is a compile
    /// error, otherwise from the code Uri and the exception position. Platform errors show as
    /// PlatformError, others as Error.
    /// </summary>
    public void NotifyExecuteError(Code code, ContextIdentity contextId, ExecuteException execEx, bool isPlatformError = false)
    {
      // A corrupt environment wrapped in the execute error is sent to NotifyRestoreError instead.
      if (execEx.InnerException is CorruptEnvironException cor)
      {
        NotifyRestoreError(code, contextId, cor);
        return;
      }

      CodeReference refs;
      string message;

      if (execEx.InnerException is CompileException compileEx &&
        compileEx.Diagnosis.FirstOrDefault() is { } diag)
      {
        refs = diag.Reference;
        message = diag.Message;
      }
      else
      {
        // Example: a runtime failure without a compile diagnostic points at the code's Uri at
        // execEx.Position, with execEx's message.
        refs = new(code.Uri, execEx.Position);
        message = execEx.Message;
      }

      var kind = isPlatformError ?
        ControlBoardMessageKind.PlatformError :
        ControlBoardMessageKind.Error;

      ActiveState.ActiveNotification = new RunErrorNotification(message, contextId, refs, kind, execEx);
    }
    #endregion

    /// <summary>
    /// Each overload waits through ActiveState and, when no responder is given, creates a status
    /// tray responder for the language spec.
    /// </summary>
    public Task WaitLanguageReadyAsync(ICode icode, StatusTrayLanguageStatusResponder responder = null)
    {
      return ActiveState.WaitLanguageReadyAsync(icode.LanguageSpec, responder ?? Status.CreateStatusResponder(icode.LanguageSpec));
    }

    public Task WaitLanguageReadyAsync(ICode icode, out IProject project, StatusTrayLanguageStatusResponder responder = null)
    {
      return ActiveState.WaitLanguageReadyAsync(icode, out project, responder ?? Status.CreateStatusResponder(icode.LanguageSpec));
    }

    /// <summary>
    /// Waits for all of the project's languages at once: a responder passed in is shared by all of
    /// them, otherwise each spec gets its own. A project with no specs gives an already completed
    /// task.
    /// </summary>
    public Task WaitLanguageReadyAsync(IProject project, StatusTrayLanguageStatusResponder responder = null)
    {
      List<Task> qs = new List<Task>();
      foreach (var spec in project.QueryLanguageSpecs())
      {
        var q = ActiveState.WaitLanguageReadyAsync(spec, responder ?? Status.CreateStatusResponder(spec));
        qs.Add(q);
      }
      return Task.WhenAll(qs);
    }

    public Task WaitLanguageReadyAsync(LanguageSpec spec, StatusTrayLanguageStatusResponder responder = null)
    {
      return ActiveState.WaitLanguageReadyAsync(spec, responder ?? Status.CreateStatusResponder(spec));
    }
    #endregion

    #region Prompts

    /// <summary>
    /// Reuses one prompt instance; HideOnClose keeps it alive after it is closed.
    /// </summary>
    public void PromptCommands()
    {
      if (_prompt == null)
      {
        _prompt = new EditorCommandPrompt(this)
        {
          HideOnClose = true
        };
      }

      _prompt.Show(string.Empty);
    }

    /// <summary>
    /// The three Prompt*Message methods show an OK-only box titled with the window title and return
    /// true when it closes with OK.
    /// </summary>
    public bool PromptMessage(string message)
    {
      var result = MessageBox.Show(
        this,
        message, Title,
        MessageBoxButtons.OK);

      return result == DialogResult.Ok;
    }

    public bool PromptWarningMessage(string message)
    {
      var result = MessageBox.Show(
        this,
        message, Title,
        MessageBoxButtons.OK,
        MessageBoxType.Warning);

      return result == DialogResult.Ok;
    }

    public bool PromptErrorMessage(string message)
    {
      var result = MessageBox.Show(
        this,
        message, Title,
        MessageBoxButtons.OK,
        MessageBoxType.Error);

      return result == DialogResult.Ok;
    }

    public DialogResult PromptQuestion(
      string message,
      MessageBoxType messageType = MessageBoxType.Question,
      bool defaultYes = false,
      bool showCancel = false) 
      => PromptQuestion(message, Title, messageType, defaultYes, showCancel);

    /// <summary>
    /// The default button is Yes only when defaultYes is true, and showCancel adds a Cancel button.
    /// </summary>
    public DialogResult PromptQuestion(
      string message,
      string caption,
      MessageBoxType messageType = MessageBoxType.Question,
      bool defaultYes = false,
      bool showCancel = false)
    {
      var okCancel = showCancel ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo;
      var yesButton = MessageBoxDefaultButton.No;

      switch (defaultYes)
      {
        case true: yesButton = MessageBoxDefaultButton.Yes; break;
        default: yesButton = MessageBoxDefaultButton.No; break;
      }

      return MessageBox.Show(this, message, caption, okCancel, messageType, yesButton);
    }

    /// <summary>
    /// Offers every command of type TCommand found in ActiveCommands.
    /// </summary>
    public async Task PromptPickCommandAsync<TCommand>()
      where TCommand : BaseCommand
    {
      var commands = ActiveCommands
        .OfType<TCommand>()
        .ToArray();

      await PromptPickCommandAsync(commands);
    }

    public async Task PromptPickCommandAsync<TCommand>(IEnumerable<TCommand> commands)
      where TCommand : BaseCommand
    {
      await PromptPickCommandAsync(commands.ToArray());
    }

    /// <summary>
    /// Commands stay attached only while the prompt is open and are detached once it completes.
    /// A command made for the prompt without an id of its own is attached under a new one.
    /// </summary>
    public async Task PromptPickDynamicCommandAsync<TCommand>(IEnumerable<TCommand> commands)
      where TCommand : BaseCommand
    {
      var cmds = commands.ToArray();
      foreach (var command in cmds)
      {
        // ??= keeps an existing ID, so only commands without one get a new Guid.
        command.ID ??= Guid.NewGuid().ToString();
        ActiveCommands.Attach(command);
      }

      await PromptPickCommandAsync(cmds);

      foreach (var command in cmds)
      {
        ActiveCommands.Detach(command);
      }
    }

    /// <summary>
    /// Shows the picker and awaits the prompt's Yield before returning; the selector itself holds
    /// the result.
    /// </summary>
    public async Task PromptPickValueAsync<TSelector>(TSelector item)
      where TSelector : IPromptPickValueSelector
    {
      var prompt = new EditorValuePickerPrompt<TSelector>(this, item);
      prompt.Show();

      await prompt.Yield();
    }

    public async Task PromptGetValueAsync<TSelector>(TSelector item)
      where TSelector : IPromptGetValueSelector
    {
      var prompt = new EditorValuePrompt<TSelector>(this, item);
      prompt.Show();

      await prompt.Yield();
    }

    public async Task<IStorageSite> SelectStorageSiteAsync(string prompt = null)
    {
      return await SelectStorageSiteAsync(RhinoCode.StorageSites, prompt);
    }

    /// <summary>
    /// A storage site set in LaunchOptions wins, and sites is then ignored. Otherwise an empty list
    /// gives an error and null, a single site is returned without a prompt, and more sites show a
    /// picker; null comes back when nothing was selected.
    /// </summary>
    public async Task<IStorageSite> SelectStorageSiteAsync(IEnumerable<IStorageSite> sites, string prompt = null)
    {
      if (LaunchOptions.StorageSite == null)
      {
        // sites is enumerated again by Count, First and the selector, so a lazy query runs each
        // time.
        var count = sites.Count();
        if (count == 0)
        {
          NotifyError(Localization.LocalizeString("There are no registered storages", 596));
          return null;
        }

        if (count == 1)
          return sites.First();

        var selector = new StorageSiteSelector(sites, prompt);
        await PromptPickValueAsync(selector);

        return selector.GetSelectedSite();
      }
      else
      {
        return LaunchOptions.StorageSite;
      }
    }

    public async Task<IStorageSite> SelectStorageSiteOfUriAsync(Uri uri, string prompt = null)
    {
      return await SelectStorageSiteAsync(RhinoCode.StorageSites.OfUri(uri), prompt);
    }

    public async Task<IStorageSite> SelectStorageSiteWhereCanOpenAsync<TParent>(string prompt = null)
    {
      return await SelectStorageSiteAsync(RhinoCode.StorageSites.WhereCanOpen<TParent>(), prompt);
    }

    public async Task<IPlatform> SelectPlatformAsync(string prompt = null)
    {
      return await SelectPlatformAsync(RhinoCode.Platforms, prompt);
    }

    /// <summary>
    /// Same zero, one or many rule as storage sites, but without a launch override.
    /// </summary>
    public async Task<IPlatform> SelectPlatformAsync(IEnumerable<IPlatform> platforms, string prompt = null)
    {
      var count = platforms.Count();
      if (count == 0)
      {
        NotifyError(Localization.LocalizeString("There are no registered platforms", 696));
        return null;
      }

      if (count == 1)
        return platforms.First();

      var selector = new PlatformSelector(platforms, prompt);
      await PromptPickValueAsync(selector);

      return selector.GetSelectedSite();
    }

    public async Task<IProjectServer> SelectProjectServerAsync(string prompt = null)
    {
      return await SelectProjectServerAsync(RhinoCode.ProjectServers, prompt);
    }

    public async Task<IProjectServer> SelectProjectServerAsync(IEnumerable<IProjectServer> servers, string prompt = null)
    {
      var count = servers.Count();
      if (count == 0)
      {
        NotifyError(Localization.LocalizeString("There are no registered servers", 698));
        return null;
      }

      if (count == 1)
        return servers.First();

      var selector = new ProjectServerSelector(servers, prompt);
      await PromptPickValueAsync(selector);

      return selector.GetSelectedSite();
    }
    #endregion

    #region Helpers

    private async Task PromptPickCommandAsync<TCommand>(TCommand[] commands)
      where TCommand : BaseCommand
    {
      // With zero or one command no prompt is shown: a single command runs directly, and none does
      // nothing.
      if (commands.Count() > 1)
      {
        var prompt = new EditorCommandPrompt<TCommand>(this, commands);
        prompt.Show();

        await prompt.Yield();
      }
      else
      {
        var command = commands.FirstOrDefault();
        command?.Execute();
      }
    }

    /// <summary>
    /// Each Item sets IsSelected when it is chosen; GetSelectedSite returns the first selected
    /// item's site, or null when none was chosen.
    /// </summary>
    private sealed class StorageSiteSelector : IPromptPickValueSelector
    {
      readonly Item[] _items;

      public static string DefaultPrompt =
        Localization.LocalizeString("Select Storage Site", 594);

      public string Prompt { get; }

      /// <summary>
      /// Uses all registered storage sites; the prompt falls back to DefaultPrompt.
      /// </summary>
      public StorageSiteSelector(string prompt = null)
      {
        _items = RhinoCode.StorageSites
          .Select(s => new Item(s))
          .ToArray();

        Prompt = prompt ?? DefaultPrompt;
      }

      public StorageSiteSelector(IEnumerable<IStorageSite> sites, string prompt = null)
      {
        _items = sites
          .Select(s => new Item(s))
          .ToArray();

        Prompt = prompt ?? DefaultPrompt;
      }

      public IEnumerable<PromptItem> GetValueItems()
      {
        return _items;
      }

      public IStorageSite GetSelectedSite()
      {
        return _items.FirstOrDefault(i => i.IsSelected)?.Site;
      }

      sealed class Item : PromptItem
      {
        public IStorageSite Site { get; }

        public bool IsSelected { get; private set; }

        public Item(IStorageSite site)
        {
          Site = site;
          Title = site.Id.Name;
        }

        public override void UpdateTheme()
        {
          base.UpdateTheme();
          // The icon is set only when the active theme has it.
          if (ThemeRegistry.ActiveTheme.TryGetIcon("editor.storageSite", out var icon,
                style: IconStyle.Default, size: IconSize.Compact))
            Image = icon;
        }

        protected override void OnSelected()
        {
          base.OnSelected();
          IsSelected = true;
        }
      }
    }

    /// <summary>
    /// Same pattern as StorageSiteSelector, over platforms.
    /// </summary>
    private sealed class PlatformSelector : IPromptPickValueSelector
    {
      readonly Item[] _items;

      public static string DefaultPrompt =
        Localization.LocalizeString("Select Platform", 597);

      public string Prompt { get; }

      public PlatformSelector(string prompt = null)
      {
        _items = RhinoCode.Platforms
          .Select(p => new Item(p))
          .ToArray();

        Prompt = prompt ?? DefaultPrompt;
      }

      public PlatformSelector(IEnumerable<IPlatform> platforms, string prompt = null)
      {
        _items = platforms
          .Select(p => new Item(p))
          .ToArray();

        Prompt = prompt ?? DefaultPrompt;
      }

      public IEnumerable<PromptItem> GetValueItems()
      {
        return _items;
      }

      public IPlatform GetSelectedSite()
      {
        return _items.FirstOrDefault(i => i.IsSelected)?.Platform;
      }

      sealed class Item : PromptItem
      {
        public IPlatform Platform { get; }

        public bool IsSelected { get; private set; }

        public Item(IPlatform platform)
        {
          Platform = platform;
          Title = platform.Id.Name;
        }

        public override void UpdateTheme()
        {
          base.UpdateTheme();
          if (ThemeRegistry.ActiveTheme.TryGetIcon("editor.platform", out var icon,
                style: IconStyle.Default, size: IconSize.Compact))
            Image = icon;
        }

        protected override void OnSelected()
        {
          base.OnSelected();
          IsSelected = true;
        }
      }
    }

    /// <summary>
    /// Same pattern as StorageSiteSelector, over project servers.
    /// </summary>
    private sealed class ProjectServerSelector : IPromptPickValueSelector
    {
      readonly Item[] _items;

      public static string DefaultPrompt =
        Localization.LocalizeString("Select Project Type", 697);

      public string Prompt { get; }

      public ProjectServerSelector(string prompt = null)
      {
        _items = RhinoCode.ProjectServers
          .Select(ps => new Item(ps))
          .ToArray();

        Prompt = prompt ?? DefaultPrompt;
      }

      public ProjectServerSelector(IEnumerable<IProjectServer> servers, string prompt = null)
      {
        _items = servers
          .Select(ps => new Item(ps))
          .ToArray();

        Prompt = prompt ?? DefaultPrompt;
      }

      public IEnumerable<PromptItem> GetValueItems()
      {
        return _items;
      }

      public IProjectServer GetSelectedSite() 
      {
        return _items.FirstOrDefault(i => i.IsSelected)?.Server;
      }

      sealed class Item : PromptItem
      {
        public IProjectServer Server { get; }

        public bool IsSelected { get; private set; }

        public Item(IProjectServer server)
        {
          Server = server;
          Title = server.Id.Name;
        }

        public override void UpdateTheme()
        {
          base.UpdateTheme();
          if (ThemeRegistry.ActiveTheme.TryGetIcon("editor.projectServer", out var icon,
                style: IconStyle.Default, size: IconSize.Compact))
            Image = icon;
        }

        protected override void OnSelected()
        {
          base.OnSelected();
          IsSelected = true;
        }
      }
    }
    #endregion

    #region Takes Screenshot
    public Task<bool> StoreScreenCaptureAsync()
    {
      // The UTC capture time goes into the suggested file name.
      var date = DateTime.UtcNow.ToString("yyyy-MM-dd 'at' h.mm.ss tt");
      return StoreScreenCaptureAsync(
        ImageFormat.Png,
        new StorageExtensionFilter("PNG Image  (*.png)", "png"),
        $"Screenshot {date}.png");
    }

    /// <summary>
    /// Returns true only when the capture, the site choice and the store all succeed. A failed
    /// capture or no site gives false without a message, and so does a null storage from the save
    /// prompt. Exceptions are logged and notified.
    /// </summary>
    public async Task<bool> StoreScreenCaptureAsync(
      ImageFormat format, StorageExtensionFilter filter, string filename)
    {
      IStorageSite site = default;
      Image capture;
      var complete = TryScreenCapture(out capture);

      if (complete)
      {
        site = await SelectStorageSiteWhereCanOpenAsync<Form>();
        complete = site != null;
      }

      if (complete)
      {
        try
        {
          using (var ctx = site.Open<Form>(this, ThemeRegistry.StorageSiteTheme))
          {
            var storage = ctx.Store(filter,
              prompt: LOC.STR("Save Screen Capture"),
              title: filename);

            if (storage != null)
            {
              // The capture is copied into a Bitmap and encoded into memory in the requested
              // format before the bytes go to storage.
              using var bitmap = new Bitmap(capture);
              using (var stream = new MemoryStream())
              {
                bitmap.Save(stream, format);
                storage.Store(new StorageData(stream.ToArray()));

                return true;
              }
            }
          }
        }
        catch (Exception e)
        {
          RhinoCode.Logger.Error($"Error saving screen capture | {e}");
          NotifyError(LOC.STR("Error saving screen capture"));
        }
      }

      return false;
    }

    /// <summary>
    /// Captures the screen area covered by the window's Bounds; any exception gives false with
    /// capture left null.
    /// </summary>
    public bool TryScreenCapture(out Image capture)
    {
      capture = null;
      try
      {
        capture = Screen.GetImage(Bounds);
        return true;
      }
      catch
      {

      }

      return false;
    }
    #endregion
    #endregion
  }
}
