using System;
using System.Globalization;
using System.IO;
using System.Linq;

using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Storage;

using RhinoCodeEditor;
using RhinoCodePlatform.GH.Commands;
using RhinoCodePlatform.Rhino3D.GH.Commands;

namespace RhinoCodePlatform.GH.Context
{
  /// <summary>
  /// Wraps one code editor window for a single script object; at most one editor is live at a time,
  /// and it is dropped on EndEdit so a later BeginEdit builds a new one. The runs of every editor
  /// made with the same run group id are one group.
  /// </summary>
  public abstract class ScriptEditor : IScriptEditor
  {
    #region fields

    protected CodeEditor m_rce;
    protected readonly Guid m_runGroupId;
    protected readonly IScriptObject m_owner;
    protected readonly ILibrary m_templates;
    protected readonly ILibrary m_examples;

    protected Window m_window;

    static readonly Size s_startSize = new Size(550, 600);

    #endregion fields

    #region properties

    public IScriptObject ScriptObject => m_owner;

    /// <summary>
    /// Returns null once the editor has ended or gone inactive, so callers never reach a closed
    /// editor through this property.
    /// </summary>
    public CodeEditor CodeEditor => HasEditor ? m_rce : null;

    public CodeEditorDashboard Dashboard
    {
      get => HasEditor ? m_rce.Dashboard : null;
      set
      {
        if (HasEditor) m_rce.Dashboard = value;
      }
    }

    public bool HasEditor => m_rce is not null && m_rce.IsActive;

    public bool HasVisibleEditor => HasEditor && m_rce.IsVisible;

    /// <summary>
    /// An empty rectangle: no bounds were kept, and the editor is placed beside the script object.
    /// </summary>
    public Rectangle DefaultBounds => Rectangle.Empty;

    public Rectangle StartBounds { get; set; } = Rectangle.Empty;

    #endregion properties

    #region construction

    protected ScriptEditor(Guid runGroupId, IScriptObject owner, ILibrary templates, ILibrary examples)
    {
      m_runGroupId = runGroupId;
      m_owner = owner;
      m_templates = templates;
      m_examples = examples;
    }

    #endregion construction

    /// <summary>
    /// The platform whose debug controls the editor debugs with.
    /// </summary>
    protected abstract PlatformIdentity GetDebugControlsPlatform();

    #region editing

    /// <summary>
    /// Returns false when an editor is already open, after only focusing it; no second editor is
    /// created and no commands are rebound. The script's language runs in the host culture when the
    /// editor's configs ask for it, else in the default culture.
    /// </summary>
    public bool BeginEdit(Window window, Script script, CultureInfo culture, CultureInfo defaultCulture)
    {
      m_window = window;

      if (HasEditor)
      {
        FocusEditor();

        return false;
      }

      var codeObj = script.GetCode();

      if (codeObj is not null)
      {
        RhinoCode.Logger.Info(
          $"Begin editing {m_owner.Name} ({m_owner.Id})");

        codeObj.Language.Runtime.CurrentCulture = CodeEditor.Configs.GetUseHostCultureOrDefault() ? culture : defaultCulture;

        m_rce = CreateEditor(m_window, GetEditorSpec(codeObj.Language.Id));
        m_rce.AddCode(codeObj, true, false);
        m_rce.BindCommand(new RunCodeCommand(m_rce, m_owner));
        m_rce.BindCommand(new RunDebugCodeCommand(m_rce, m_owner));
        m_rce.BindCommand(new RunProfileCodeCommand(m_rce, m_owner));
        m_rce.BindCommand(new SaveCodeCommand(m_rce, m_owner));
        m_rce.BindCommand(new SaveAllCodesCommand(m_rce, m_owner));
        m_rce.BindCommand(new CopyCodePathCommand(m_rce, m_owner));
        m_rce.BindCommand(new RevealCodeCommand(m_rce, m_owner));
      }
      else
      {
        // Without code, the script text opens under the first text language, and every run, save and
        // path command is bound to a disabled command.
        var language = RhinoCode.Languages.WherePasses(new LanguageSpec("*.*.text")).FirstOrDefault();
        if (language is null)
        {
          throw new Exception($"Can not find language {script.LanguageSpec}");
        }

        RhinoCode.Logger.Info(
          $"Begin editing {m_owner.Name} ({m_owner.Id}) as text");

        var code = language.CreateCode();
        code.Text.Set(script.Text);

        m_rce = CreateEditor(m_window, GetEditorSpec(language.Id));
        m_rce.AddCode(code, true, true);

        var disabledCmd = new CodeEditorDisabledCommand(m_rce);
        m_rce.BindCommand("editor.runCode", disabledCmd);
        m_rce.BindCommand("editor.debugCode", disabledCmd);
        m_rce.BindCommand("editor.profileCode", disabledCmd);
        m_rce.BindCommand("editor.newCode", disabledCmd);
        m_rce.BindCommand("editor.saveCode", disabledCmd);
        m_rce.BindCommand("editor.saveAllCodes", disabledCmd);
        m_rce.BindCommand("editor.copyCodePath", disabledCmd);
        m_rce.BindCommand("editor.revealCode", disabledCmd);
      }

      // Any move, resize, focus change or stow redraws the script object, which keeps its drawn link
      // to the editor current.
      m_rce.Moved += OnEditorChanged;
      m_rce.Resized += OnEditorChanged;
      m_rce.GotFocus += OnEditorChanged;
      m_rce.LostFocus += OnEditorChanged;
      m_rce.Stowed += OnEditorChanged;

      m_rce.BindCommand(new CloseCodeCommand(m_rce, m_owner));
      m_rce.BindCommand(new CloseEditorCommand(m_rce, m_owner));

      m_rce.BeginEdit();
      return true;
    }

    public bool FocusEditor()
    {
      if (HasEditor)
      {
        m_rce.ClearTerminal();
        m_rce.Focus();

        return true;
      }

      return false;
    }

    /// <summary>
    /// Handlers are detached before the editor is released, so that no late editor event redraws the
    /// script object.
    /// </summary>
    public bool EndEdit()
    {
      if (HasEditor)
      {
        RhinoCode.Logger.Info(
          $"End edit context for {m_owner.Name} ({m_owner.Id})");

        m_rce.Moved -= OnEditorChanged;
        m_rce.Resized -= OnEditorChanged;
        m_rce.GotFocus -= OnEditorChanged;
        m_rce.LostFocus -= OnEditorChanged;
        m_rce.Stowed -= OnEditorChanged;

        m_rce.UnbindCommand("editor.runCode");
        m_rce.UnbindCommand("editor.debugCode");
        m_rce.UnbindCommand("editor.profileCode");
        m_rce.UnbindCommand("editor.newCode");
        m_rce.UnbindCommand("editor.saveCode");
        m_rce.UnbindCommand("editor.saveAllCodes");
        m_rce.UnbindCommand("editor.copyCodePath");
        m_rce.UnbindCommand("editor.revealCode");
        m_rce.UnbindCommand("editor.closeCode");
        m_rce.UnbindCommand("editor.closeEditor");

        m_rce.EndEdit();
        m_rce = null;

        return true;
      }

      return false;
    }

    #endregion editing

    #region outputs

    /// <summary>
    /// A hidden editor gets no output stream; output goes to a RunContextStream, so nothing is
    /// written into a terminal the user cannot see.
    /// </summary>
    public Stream GetStandardOutput(BuildKind buildKind)
    {
      return HasVisibleEditor
        ? m_rce.CreateOutputStream(buildKind)
        : new RunContextStream();
    }

    public Stream GetStandardError(BuildKind buildKind)
    {
      return HasVisibleEditor
        ? m_rce.CreateErrorStream(buildKind)
        : new RunContextStream();
    }

    public void ClearOutput()
    {
      m_rce?.ClearTerminal();
    }

    public void NotifyCompileError(Code code, ContextIdentity contextId, CompileException exception)
    {
      if (HasVisibleEditor)
        m_rce.NotifyCompileError(code, contextId, exception);
    }

    public void NotifyExecuteError(Code code, ContextIdentity contextId, ExecuteException exception)
    {
      if (HasVisibleEditor)
        m_rce.NotifyExecuteError(code, contextId, exception);
    }

    #endregion outputs

    #region bounds

    /// <summary>
    /// These two throw if no editor has been created yet, since m_rce is used without a check.
    /// </summary>
    public Rectangle GetBounds() => m_rce.Bounds;

    public Screen GetScreen() => m_rce.Screen;

    #endregion bounds

    #region helpers

    private CodeEditor CreateEditor(Window window, LanguageSpec languageSpec)
    {
      var editorOpts = new CodeEditorOptions()
      {
        Title = "Script Editor",
        EditorHost = new CodeEditorOptions.Host("Rhino3D", "Grasshopper", RhinoApp.Version),
        Embedded = true,
        PlatformWriteOutputs = false,
        PlatformWriteErrors = false,
        DebugControlsPlatform = GetDebugControlsPlatform(),
        RunGroup = m_runGroupId,
        LanguageSpec = languageSpec,
        StartSize = s_startSize,
        ShowConsole = false,
        ShowBrowser = false,
        ShowSave = true,
        ShowSaveAs = false,
        ShowSaveAll = false,
      };

      // With the console shown, the start height grows from 600 to 650 to make room for it.
      if (ScriptConfigs.Current.OpenConsoleOnEdit)
      {
        editorOpts.StartSize = new Size(550, 650);
        editorOpts.ShowConsole = true;
      }

      if (StartBounds != DefaultBounds)
      {
        // Kept bounds (from the document) win over placing the editor beside the script object.
        editorOpts.StartSize = StartBounds.Size;
        editorOpts.StartLocation = StartBounds.Location;
      }
      else
      {
        editorOpts.StartLocation = GetStartLocation(editorOpts.StartSize.Value);
      }

      return new CodeEditor(window, editorOpts)
      {
        TemplatesLibrary = m_templates,
        ExamplesLibrary = m_examples
      };
    }

    /// <summary>
    /// The first choice places the editor 50 to the left of the script object and 100 above it,
    /// clamped vertically to the working area; without room on the left it goes 50 to the right of
    /// the object. Null leaves the choice to the editor.
    /// </summary>
    private Point? GetStartLocation(Size editorSize)
    {
      var scriptBounds = m_owner.GetBounds();
      var workingArea = Screen.FromRectangle(scriptBounds).WorkingArea;

      int screenBoundsLeft = (int)workingArea.X;
      int screenBoundsRight = (int)workingArea.Width - editorSize.Width - 50;
      int screenBoundsTop = (int)workingArea.Y;
      int screenBoundsBottom = (int)workingArea.Height - editorSize.Height - 100;

      int editorXPos = scriptBounds.X - editorSize.Width - 50;
      int editorYPos = scriptBounds.Y - 100;

      editorYPos = editorYPos < screenBoundsTop ? screenBoundsTop : editorYPos;
      editorYPos = editorYPos > screenBoundsBottom ? screenBoundsBottom : editorYPos;

      if (editorXPos > screenBoundsLeft)
      {
        return new Point(editorXPos, editorYPos);
      }

      if (editorXPos < screenBoundsRight)
      {
        return new Point(scriptBounds.X + scriptBounds.Width + 50, editorYPos);
      }

      return null;
    }

    private void OnEditorChanged(object sender, EventArgs e)
    {
      m_owner.ReDraw();
    }

    /// <summary>
    /// Python is matched by family and major version only, so every 3.x runtime shares a single
    /// editor spec; other languages use the family spec alone.
    /// </summary>
    private static LanguageSpec GetEditorSpec(LanguageIdentity id)
    {
      return LanguageSpec.Python.Matches(id)
        ? new LanguageSpec($"*.*.{id.Taxon.Family}", $"{id.Version.Major}")
        : new LanguageSpec($"*.*.{id.Taxon.Family}");
    }

    #endregion helpers
  }
}
