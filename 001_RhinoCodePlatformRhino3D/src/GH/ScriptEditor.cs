/*
 * Manages one code editor window for a Grasshopper script object. BeginEdit creates the editor,
 * loads the script's code, binds the Grasshopper commands and subscribes to window events that
 * redraw the script object. EndEdit removes those handlers and bindings and drops the editor, so
 * the next BeginEdit builds a new one. In between, m_rce is the state every member checks through
 * HasEditor, and output, error streams and error notices reach the editor only while it is
 * visible. New editors are placed beside the script object's on-screen bounds.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using RhinoCodeEditor;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Registry;
using RhinoCodePlatform.Rhino3D.GH.Commands;

namespace RhinoCodePlatform.Rhino3D.GH;

public class ScriptEditor : IScriptEditor
{
  /// <summary>
  /// Set by BeginEdit and cleared by EndEdit; it can also be non-null but inactive, which HasEditor
  /// treats as no editor.
  /// </summary>
  protected CodeEditor m_rce;
  protected readonly ILibrary m_templates;
  protected readonly ILibrary m_examples;

  protected Window m_window;

  // Editor settings
  static readonly CodeEditorOptions s_options = new()
  {
    Title = "Script Editor",
    EditorHost = new CodeEditorOptions.Host(
      "Rhino3D", "Grasshopper", RhinoApp.Version),
    Embedded = true,
    PlatformWriteOutputs = false,
    PlatformWriteErrors = false,
    DebugControlsPlatform = Rhino3DPlatform.Instance.Id,
    StartSize = new Size(550, 600),
    ShowConsole = false,
    ShowBrowser = false,
    ShowSave = true,
    ShowSaveAs = false,
    ShowSaveAll = false,
  };

  public IScriptObject ScriptObject { get; }

  public CodeEditor CodeEditor => HasEditor ? m_rce : null;

  public CodeEditorDashboard Dashboard
  {
    get => HasEditor ? m_rce.Dashboard : null;
    set
    {
      if (HasEditor) m_rce.Dashboard = value;
    }

  }
  public Stream GetStandardOutput(BuildKind buildKind)
  {
    // When the editor is hidden or absent, output goes to a RunContextStream instead of the editor
    // terminal.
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

  /// <summary>
  /// An editor that exists but is no longer active counts as absent, so BeginEdit will build a
  /// replacement.
  /// </summary>
  public bool HasEditor => m_rce is not null && m_rce.IsActive;

  public bool HasVisibleEditor => HasEditor && m_rce.IsVisible;

  public ScriptEditor(IScriptObject scriptObject, ILibrary templates, ILibrary examples)
  {
    ScriptObject = scriptObject;
    m_templates = templates;
    m_examples = examples;
  }

  /// <summary>
  /// Returns false after focusing an already active editor, and true when a new editor was created.
  /// </summary>
  public bool BeginEdit(Window window, Script script)
  {
    m_window = window;

    if (HasEditor)
    {
      FocusEditor();

      return false;
    }

    // Scripts that yield no code object are opened as plain text instead.
    var m_codeObj = script.GetCode();

    if (m_codeObj is not null)
    {
      RhinoCode.Logger.Info(
        $"Begin editing {ScriptObject.Name} ({ScriptObject.Id})");

      m_rce = CreateEditor(m_window, GetEditorSpec(m_codeObj.Language.Id));
      m_rce.AddCode(m_codeObj, true, false);
      m_rce.BindCommand(new RunCodeCommand(m_rce, ScriptObject));
      m_rce.BindCommand(new RunDebugCodeCommand(m_rce, ScriptObject));
      m_rce.BindCommand(new RunProfileCodeCommand(m_rce, ScriptObject));
      m_rce.BindCommand(new SaveCodeCommand(m_rce, ScriptObject));
      m_rce.BindCommand(new SaveAllCodesCommand(m_rce, ScriptObject));
      m_rce.BindCommand(new CopyCodePathCommand(m_rce, ScriptObject));
      m_rce.BindCommand(new RevealCodeCommand(m_rce, ScriptObject));
    }
    else
    {
      // Fallback: the first language passing the text spec wraps the raw script text so it can
      // still be shown.
      var language = RhinoCode.Languages.WherePasses(new LanguageSpec("*.*.text")).FirstOrDefault();
      if (language is not null)
      {
        RhinoCode.Logger.Info(
          $"Begin editing {ScriptObject.Name} ({ScriptObject.Id}) as text");

        var code = language.CreateCode(script.Text);

        m_rce = CreateEditor(m_window, GetEditorSpec(language.Id));
        m_rce.AddCode(code, true, true);

        // One disabled command is bound under each run, new, save and location id, so none of
        // those actions runs on plain text.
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
      else
      {
        // With neither a code object nor a text language there is nothing to open.
        throw new Exception($"Can not find language {script.LanguageSpec}");
      }
    }

    // Any move, resize, focus change or stow of the editor redraws the script object; EndEdit
    // removes these same handlers.
    m_rce.Moved += OnEditorChanged;
    m_rce.Resized += OnEditorChanged;
    m_rce.GotFocus += OnEditorChanged;
    m_rce.LostFocus += OnEditorChanged;
    m_rce.Stowed += OnEditorChanged;

    // Close commands are bound on both paths, so text and code can both be closed.
    m_rce.BindCommand(new CloseCodeCommand(m_rce, ScriptObject));
    m_rce.BindCommand(new CloseEditorCommand(m_rce, ScriptObject));

    m_rce.BeginEdit();
    return true;
  }


  public bool FocusEditor()
  {
    if (HasEditor)
    {
      // Refocusing also clears the terminal, so output from the next run starts fresh.
      m_rce.ClearTerminal();
      m_rce.Focus();

      return true;
    }

    return false;
  }

  public bool EndEdit()
  {
    if (HasEditor)
    {
      RhinoCode.Logger.Info(
        $"End edit context for param {ScriptObject.Name} ({ScriptObject.Id})");

      m_rce.Moved -= OnEditorChanged;
      m_rce.Resized -= OnEditorChanged;
      m_rce.GotFocus -= OnEditorChanged;
      m_rce.LostFocus -= OnEditorChanged;
      m_rce.Stowed -= OnEditorChanged;

      m_rce.UnbindCommand("editor.runCode");
      m_rce.UnbindCommand("editor.newCode");
      m_rce.UnbindCommand("editor.saveCode");
      m_rce.UnbindCommand("editor.saveAllCodes");
      m_rce.UnbindCommand("editor.copyCodePath");
      m_rce.UnbindCommand("editor.revealCode");
      m_rce.UnbindCommand("editor.closeEditor");

      m_rce.EndEdit();
      // Nulling the field makes HasEditor false, so a later BeginEdit builds a new editor.
      m_rce = null;

      return true;
    }

    return false;
  }

  public void NotifyExecuteError(Code code, ExecuteException exception)
  {
    // Errors are shown only in a visible editor and are otherwise dropped here.
    if (HasVisibleEditor)
      m_rce.NotifyExecuteError(code, exception);
  }

  public void ClearOutput()
  {
    // Does nothing when no editor was ever created.
    m_rce?.ClearTerminal();
  }

  /// <summary>
  /// Both accessors read m_rce directly and so expect BeginEdit to have created an editor.
  /// </summary>
  public Rectangle GetBounds() => m_rce.Bounds;

  public Screen GetScreen() => m_rce.Screen;

  private CodeEditor CreateEditor(
    Window window, LanguageSpec languageSpec)
  {
    var editorOpts = new CodeEditorOptions(s_options)
    {
      LanguageSpec = languageSpec
    };

    // With the console option, the editor is 550 by 650 instead of the default 550 by 600, and the
    // console is shown.
    if (ComponentConfigs.Current.OpenConsoleOnEdit)
    {
      editorOpts.StartSize = new(550, 650);
      editorOpts.ShowConsole = true;
    }

    var scriptBounds = ScriptObject.GetBounds();

    var editorScreen = Screen.FromRectangle(scriptBounds);

    Point? editorPos = null;

    int editorWidth = editorOpts.StartSize.Value.Width;
    int editorHeight = editorOpts.StartSize.Value.Height;

    int screenBoundsLeft = (int)editorScreen.WorkingArea.X;
    int screenBoundsRight = (int)editorScreen.WorkingArea.Width - editorWidth - 50;
    int screenBoundsTop = (int)editorScreen.WorkingArea.Y;
    int screenBoundsBottom = (int)editorScreen.WorkingArea.Height - editorHeight - 100;

    // First choice is 50 pixels left of the script, with the top 100 pixels above it.
    int editorXPos = scriptBounds.X - editorWidth - 50;
    int editorYPos = scriptBounds.Y - 100;

    // Y is clamped to the top limit and then to the bottom limit, so the bottom limit wins if the
    // two cross.
    editorYPos = editorYPos < screenBoundsTop ? screenBoundsTop : editorYPos;
    editorYPos = editorYPos > screenBoundsBottom ? screenBoundsBottom : editorYPos;

    // Example with width 550 and a working area starting at x 0: a script at x 1000 gives 1000 -
    // 550 - 50 = 400, which is right of 0, so the editor goes there; a script at x 300 gives -300,
    // so the editor moves to the script's right edge plus 50.
    if (editorXPos > screenBoundsLeft)
    {
      editorPos = new(editorXPos, editorYPos);
    }
    else
    {
      // If this check also fails, editorPos stays null and no start location is set.
      if (editorXPos < screenBoundsRight)
      {
        editorXPos = scriptBounds.X + scriptBounds.Width + 50;
        editorPos = new(editorXPos, editorYPos);
      }
    }

    editorOpts.StartLocation = editorPos;

    var codeEditor = new CodeEditor(window, editorOpts)
    {
      TemplatesLibrary = m_templates,
      ExamplesLibrary = m_examples
    };

    return codeEditor;
  }

  private void OnEditorChanged(object sender, EventArgs e)
  {
    ScriptObject.ReDraw();
  }

  /// <summary>
  /// For Python the spec keeps only the family and the major version, so version 3.9 gives 3; other
  /// languages use their family spec.
  /// </summary>
  private static LanguageSpec GetEditorSpec(LanguageIdentity id)
  {
    return ( LanguageSpec.Python.Matches(id) )
      ? new LanguageSpec(id.Taxon.OfFamily, $"{id.Version.Major}")
      : id.LanguageFamilySpec;
  }
}
