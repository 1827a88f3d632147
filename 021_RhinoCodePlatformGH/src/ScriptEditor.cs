/*
 * Hosts one code editor window for one script object, opened by BeginEdit and torn down by
 * EndEdit. BeginEdit focuses an editor that is already active; otherwise it opens the script's
 * code with run, debug, profile, template, save, copy-path and reveal commands bound to the owner.
 * When the script has no code, it shows the script text under the first textual language, with
 * those commands bound to a single disabled command. Both paths hook move, resize and focus events
 * to redraw the owner, bind the close command, and create output, error and debug streams that
 * EndEdit disposes.
 */
using System;
using System.IO;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using RhinoCodeEditor;
using RhinoCodeEditor.Extensions;
using RhinoCodePluginGH.Components.Commands;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using RhinoCodePlatform.GH.Commands;
using CodeEditor = RhinoCodeEditor.CodeEditor;

namespace RhinoCodePlatform.GH;

public class ScriptEditor : IScriptEditor
{
  /// <summary>
  /// Null until BeginEdit creates an editor and again after EndEdit; members using ?. tolerate
  /// this, while FocusEditor and GetBounds need an editor.
  /// </summary>
  protected CodeEditor m_rce = null;
  /// <summary>
  /// Shared defaults for every editor; CreateEditor builds each editor's options from these and
  /// adds the language spec.
  /// </summary>
  private static readonly CodeEditorOptions s_options = new CodeEditorOptions()
  {
    Width = 650,
    Height = 750,
    ShowTerminal = true,
    ShowBrowser = false,
    Embedded = true,
  };

  // Commands
  protected readonly BaseCommand m_disabledCommand;

  // Code editor libraries
  protected readonly ILibrary m_templates;
  protected readonly ILibrary m_examples;

  // Eto Window
  protected Window m_window;

  // Standard output writers
  Stream _outStream = null;
  Stream _errStream = null;
  Stream _dbgStream = null;

  /// <summary>
  /// Output and error streams are handed out only while the editor is active and visible; otherwise
  /// callers get null.
  /// </summary>
  public Stream StandardOutput => HasVisibleEditor ? _outStream : null;
  public Stream StandardError => HasVisibleEditor ? _errStream : null;
  /// <summary>
  /// Returned regardless of visibility; null before BeginEdit and after EndEdit.
  /// </summary>
  public Stream DebugStandardOutput => _dbgStream;

  public ScriptEditor(IScriptObject scriptObject, ILibrary templates, ILibrary examples)
  {
    Owner = scriptObject;
    // One disabled command instance serves every binding in the text-only path.
    m_disabledCommand = new DisabledCommand(Owner);
    m_templates = templates;
    m_examples = examples;
  }

  // Owner object for the editor.
  public IScriptObject Owner { get; }
  /// <summary>
  /// A non-null editor that is no longer active counts as absent, so BeginEdit then builds a new
  /// one.
  /// </summary>
  public bool HasEditor => m_rce is not null && m_rce.IsActive;
  public bool HasVisibleEditor => HasEditor && m_rce.IsVisible;

  public void BeginEdit(Window window, Script script)
  {
    m_window = window; // Set active to support "FocusEditor"

    // Code editor is already ACTIVE, just focus it (of single-instance only)
    if (HasEditor)
    {
      FocusEditor(); // Ensure we have focus
      return;
    }

    // Scripts whose GetCode returns code get the full command set; otherwise the raw text is shown
    // under a textual language.
    var code = script.GetCode();
    if (code is not null)
    {
      RhinoCode.Logger.Info($"Begin editing {Owner.Name} ({Owner.Id})");

      // The editor is configured with the family spec of the code's language.
      m_rce = CreateEditor(m_window, ((LanguageSpec)code.Language.Id).LanguageFamilySpec);
      m_rce.AddCode(code, select: true, showCurrent: false);
      m_rce.BindCommand("rhinocode.editor.runCode", new RunCodeCommand(Owner));
      m_rce.BindCommand("rhinocode.editor.debugCode", new RunDebugCodeCommand(Owner));
      m_rce.BindCommand("rhinocode.editor.profileCode", new RunProfileCodeCommand(Owner));
      m_rce.BindCommand("rhinocode.editor.templatesOpenItem", new SetCodeCommand(Owner));
      m_rce.BindCommand("rhinocode.editor.saveCode", new SaveCodeCommand(Owner));
      m_rce.BindCommand("rhinocode.editor.saveAllCodes", new SaveAllCodesCommand(Owner));
      m_rce.BindCommand("rhinocode.editor.copyCodePath", new CopyCodePathCommand(Owner));
      m_rce.BindCommand("rhinocode.editor.revealCode", new RevealCodeCommand(Owner));
      m_rce.Title = "Script Editor (" + code.Language.GetTitle() + ")";
    }
    else
    {
      // Search supported lanaguges:
      var language = RhinoCode
        .Languages
        // Find supported textual language
        .WherePasses(new LanguageSpec("*.*.text"))
        .FirstOrDefault();

      if (language is not null)
      {
        RhinoCode.Logger.Info($"Begin editing {Owner.Name} ({Owner.Id}) as text");

        var textCode = language.CreateCode(script.Text);
        m_rce = CreateEditor(m_window, ((LanguageSpec)language.Id).LanguageFamilySpec);
        m_rce.AddCode(textCode, select: true, showCurrent: true);
        // Run, debug, profile, new, save, copy-path and reveal all map to the disabled command, so
        // none of these actions runs in this text view.
        m_rce.BindCommand("rhinocode.editor.runCode", m_disabledCommand);
        m_rce.BindCommand("rhinocode.editor.debugCode", m_disabledCommand);
        m_rce.BindCommand("rhinocode.editor.profileCode", m_disabledCommand);
        m_rce.BindCommand("rhinocode.editor.newCode", m_disabledCommand);
        m_rce.BindCommand("rhinocode.editor.saveCode", m_disabledCommand);
        m_rce.BindCommand("rhinocode.editor.saveAllCodes", m_disabledCommand);
        m_rce.BindCommand("rhinocode.editor.copyCodePath", m_disabledCommand);
        m_rce.BindCommand("rhinocode.editor.revealCode", m_disabledCommand);
        m_rce.Title = "Script Editor (" + textCode.Language.GetTitle() + ")";
      }
      else
      {
        // With no textual language registered the script cannot be shown at all.
        throw new LanguageMissingException(script.LanguageSpec);
      }
    }

    // Move, resize and focus changes each call Owner.ReDraw; EndEdit removes these same handlers.
    m_rce.Moved += OnEditorMoved;
    m_rce.Resized += OnEditorMoved;
    m_rce.GotFocus += OnEditorGotFocus;
    m_rce.LostFocus += OnEditorLostFocus;
    m_rce.BindCommand("rhinocode.editor.closeEditor", new CloseEditorCommand(Owner));
    m_rce.BeginEdit();

    // Streams are created after the editor begins editing; an early return for an active editor
    // means they are made once per editor.
    _outStream = m_rce.CreateOutputStream();
    _errStream = m_rce.CreateErrorStream();
    _dbgStream = CodeEditor.CreateDebugOutputStream();
  }

  public void FocusEditor()
  {
    m_rce.ClearTerminal();
    m_rce.Focus();
  }

  public void EndEdit()
  {
    // Has no effect without an active editor, so repeated calls do nothing.
    if (HasEditor)
    {
      RhinoCode.Logger.Info($"End edit context for param {Owner.Name} ({Owner.Id})");

      // Disposing and nulling the streams first makes all three stream properties return null
      // afterwards.
      _outStream?.Dispose(); _outStream = null;
      _errStream?.Dispose(); _errStream = null;
      _dbgStream?.Dispose(); _dbgStream = null;

      m_rce.Moved -= OnEditorMoved;
      m_rce.Resized -= OnEditorMoved;
      m_rce.GotFocus -= OnEditorGotFocus;
      m_rce.LostFocus -= OnEditorLostFocus;
      m_rce.UnbindCommand("rhinocode.editor.runCode");
      m_rce.UnbindCommand("rhinocode.editor.newCode");
      m_rce.UnbindCommand("rhinocode.editor.saveCode");
      m_rce.UnbindCommand("rhinocode.editor.saveAllCodes");
      m_rce.UnbindCommand("rhinocode.editor.copyCodePath");
      m_rce.UnbindCommand("rhinocode.editor.revealCode");
      m_rce.UnbindCommand("rhinocode.editor.closeEditor");
      m_rce.EndEdit();
      // Clearing the reference makes HasEditor false, so the next BeginEdit builds a fresh editor.
      m_rce = null;
    }
  }

  public void ClearOutput()
  {
    m_rce?.ClearTerminal();
  }

  public void OpenDebugger()
  {
    m_rce?.OpenDebugger();
  }

  public void OpenProfiler()
  {
    m_rce?.OpenProfiler();
  }

  public Rectangle GetBounds()
  {
    // m_rce is read without a null check, so an editor must exist.
    return m_rce.Bounds;
  }

  private CodeEditor CreateEditor(Window window, LanguageSpec languageSpec)
  {
    // BeginEdit replaces this generic title with one naming the language.
    return new CodeEditor(window, new CodeEditorOptions(s_options) { LanguageSpec = languageSpec } )
    {
      Title = "Script Editor",
      TemplatesLibrary = m_templates,
      ExamplesLibrary = m_examples
    };
  }

  void OnEditorMoved(object sender, EventArgs e)
  {
    Owner.ReDraw();
  }

  void OnEditorGotFocus(object sender, EventArgs e) => Owner.ReDraw();

  void OnEditorLostFocus(object sender, EventArgs e) => Owner.ReDraw();

}
