using RhinoCodeEditor.Themes;
using Rhino.Runtime.Code.Platform;
using System.Text.Json;

namespace RhinoCodeEditor.Editor
{
  partial class RCE
  {
    /// <summary>
    /// Configs live in the runtime's directory; the tracked languages are the ones the language
    /// panel lists when toggled by hand.
    /// </summary>
    static RCE()
    {
      s_pauseCtxId = Guid.NewGuid();
      s_trackingLangs = new[] { LanguageSpec.Python3, LanguageSpec.Python2, LanguageSpec.CSharp };
      s_sharedWorkspaces = new HashSet<Workspace>();
      s_openWorkspaces = new HashSet<Guid>();
      s_configFile = Path.Combine(RhinoCode.Directory, "editor.json");
      s_jsonOptions = new JsonSerializerOptions();
      DefaultOptions = new Options();
      SharedOptions = new Options();
      Publishers = new PublishersRegistry();
    }

    /// <summary>
    /// Builds the editor in the order ShutDown undoes it: actions, commands, the first workspace,
    /// the panels and their events, then the bindings that bring every control up to date.
    /// </summary>
    public RCE(CodeEditorLaunchOptions options, Window owner = null) : base(owner)
    {
      LaunchOptions = options;
      Title = options.Title;
      Actions = new EditorActionStack();

      EnsureConfigs();

      InitActions();
      InitCommands();
      InitWorkspace();

      InitLayout();
      InitLayoutEvents();

      // The form itself and every panel and tray, shown or not: the content is set only once the
      // first state update picks the editor or the language panel.
      InitBindings(this);
      foreach (var control in GetLayoutControls())
        InitBindings(control);
      UpdateBindings();

      SetClientSize();
      SetLocation();
      _recordWindow = true;

      ThemeRegistry.ActiveThemeChanged += OnActiveThemeChanged;

      if (!LaunchOptions.Embedded)
      {
        foreach (var platform in RhinoCode.Platforms)
        {
          platform.Errored += OnPlatformErrored;
          platform.Unloaded += OnPlatformShutdown;
        }
      }

      EnableBindings = true;
      _isInitd.SetResult(true);
      ActiveState.Refresh();
    }

    private IEnumerable<BindableWidget> GetLayoutControls()
    {
      var panels = new Container[] { Dashboard, Codes, Console, Browser, Status, UpsideDown, _codesDrop };
      var trays = Console.Trays.Concat(Browser.Trays).OfType<Container>();

      return panels.Concat(trays)
        .SelectMany(c => c.Children.Prepend(c))
        .Distinct()
        .Append<BindableWidget>(Menu);
    }
  }
}
