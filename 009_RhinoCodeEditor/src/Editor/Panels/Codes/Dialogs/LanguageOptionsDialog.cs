/*
 * Modal dialog for per-language editor options: it reads the active options for the language and
 * shows one checkbox per option. On Update it stores, in the shared options keyed by language
 * family, only what remains after the editor defaults are taken away. Options that have no value
 * are shown disabled and saved as unset. ShowDialog opens the dialog and, unless it is cancelled,
 * raises the shared-options change notification.
 */
using System.Diagnostics.CodeAnalysis;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Languages;
using RhinoCodeEditor.Editor.Dialogs;
using RhinoCodeEditor.Editor.Properties;

namespace RhinoCodeEditor.Editor.Panels.Codes.Dialogs;

[SuppressMessage("Style", "IDE0068:Use recommended disposal pattern")]
internal class LanguageOptionsDialog : BaseRCEDialog
{
  #region Fields

  /// <summary>
  /// This is the family spec, so saved settings apply to the whole language family, while the
  /// values shown are read for the exact language id.
  /// </summary>
  private readonly LanguageSpec _languageSpec;
  private readonly CheckBox _whitespaces = new() {
    Text = "Show White Spaces",
    Height = 25
  };
  private readonly CheckBox _minimap = new() {
    Text = "Show Minimap",
    Height = 25
  };
  private readonly CheckBox _diags = new() {
    Text = "Diagnostics (Linting)",
    Height = 25
  };

  private readonly CheckBox _completion = new() {
    Text = "Completion",
    Height = 25
  };

  private readonly Button _submitbutton = new() {
    Style = "rhinocode.dialogs.button",
    Text = "Update",
    Width = 200,
  };

  public EditContextOptions EditorOptions { get; private set; }
  #endregion

  public static void ShowDialog(RCE rce, ILanguage language)
  {
    using var dialog = new LanguageOptionsDialog(rce, language);
    dialog.ShowModal();

    // A cancelled dialog skips the notification; the options themselves are written inside
    // UpdateOptions before the dialog closes.
    if (!dialog.Cancelled)
      RCE.OnSharedOptionsChanged();
  }

  public LanguageOptionsDialog(RCE rce, ILanguage language) : base(rce)
  {
    Title = language.Id.Name + " Options";
    Size = new(400, -1);

    _languageSpec = language.Id.LanguageFamilySpec;
    var dialect = rce.ActiveOptions.GetEditorOptions(language.Id); 
    EditorOptions = dialect;
    // A missing value disables the checkbox, and UpdateOptions then writes null for that option.
    if (dialect.WhiteSpaces.HasValue)
      _whitespaces.Checked = dialect.WhiteSpaces.Value;
    else 
      _whitespaces.Enabled = false;

    if (dialect.MiniMap.HasValue)
      _minimap.Checked = dialect.MiniMap.Value;
    else 
      _minimap.Enabled = false;

    var support = language.EditorSupport;
    // Diagnostics and completion need both the capability and a value. When there is no editor
    // support object, neither checkbox is changed here, so both stay enabled in their default
    // state.
    if (support is not null)
    {
      if (support.Capabilities.Diagnostics && dialect.Diagnostics.HasValue)
        _diags.Checked = dialect.Diagnostics.Value;
      else 
        _diags.Enabled = false;

      if (support.Capabilities.Completion && dialect.Completion.HasValue)
        _completion.Checked = dialect.Completion.Value;
      else 
        _completion.Enabled = false;
    }

    _submitbutton.Click += UpdateOptions;

    Content = new TableLayout() {
      Style = "rhinocode.dialogs.tableContent",
      Rows = {
        new GroupBox() { 
          Text = "Editor Options", 
          Content = new StackLayout() {
            Style = "rhinocode.dialogs.stackLayout", 
            Items = { 
              _whitespaces, 
              _minimap 
            } 
          } 
        },
        new Panel { Height = 10 },
        new GroupBox() { 
          Text = "Language Support Options", 
          Content = new StackLayout {
            Style = "rhinocode.dialogs.stackLayout", 
            Items = {
              _diags,
              _completion,
            }
          }
        },
        null,
        new StackLayout() {
          Style = "rhinocode.dialogs.horizRightStackLayout",
          Items = {
            null, _submitbutton
          }
        }
      }
    };

    // Pressing Enter in the dialog triggers Update.
    DefaultButton = _submitbutton;
  }

  void UpdateOptions(object sender, EventArgs e)
  {
    // A null check state falls back to the current EditorOptions value; a disabled checkbox
    // leaves its option unset.
    EditContextOptions opts = new() {
      WhiteSpaces = _whitespaces.Enabled ? (_whitespaces.Checked ?? EditorOptions.WhiteSpaces) : null,
      MiniMap = _minimap.Enabled ? (_minimap.Checked ?? EditorOptions.MiniMap) : null,
      Diagnostics = _diags.Enabled ? (_diags.Checked ?? EditorOptions.Diagnostics) : null,
      Completion = _completion.Enabled ? (_completion.Checked ?? EditorOptions.Completion) : null
    };

    // Options are taken relative to RCE.DefaultOptions.EditorOptions; when the result equals
    // Empty, the language entry is cleared instead of storing an empty one.
    var lang = opts - RCE.DefaultOptions.EditorOptions;
    if (lang != EditContextOptions.Empty)
    {
      RCE
        .SharedOptions
        .SetLanguageOptions(new LanguageOptions(_languageSpec) { 
          EditorOptions = lang
        });
    }
    else RCE.SharedOptions.ClearLanguageOptions(_languageSpec);

    // Submit runs after the shared options are written, so they are already in place when the
    // dialog closes.
    Submit();
  }
}
