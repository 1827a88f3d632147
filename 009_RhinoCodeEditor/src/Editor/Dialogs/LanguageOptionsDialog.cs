/*
 * Shows a modal options dialog for one language. The base dialog supplies the restore-defaults, OK
 * and cancel buttons and routes update and reset requests here, while a LanguageOptionsPanel holds
 * the fields and does the actual work.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime.Code.Languages;
using Rhino.UI;
using RhinoCodeEditor.Extensions;

namespace RhinoCodeEditor.Editor.Dialogs;

/// <summary>
/// Represents a dialog to configure language options.
/// </summary>
internal sealed class LanguageOptionsDialog : BaseOptionsDialog
{
  private readonly LanguageOptionsPanel _options;

  #region methods

  public static void ShowDialog(RCE rce, LanguageIdentity identity)
  {
    using var dialog = new LanguageOptionsDialog(rce, identity);
    dialog.ShowModal();

    // Shared options are announced as changed only after a close that was not canceled, so
    // canceling leaves listeners untouched.
    if (!dialog.Canceled)
      RCE.OnSharedOptionsChanged();
  }

  /// <summary>
  /// Constructs a <see cref="LanguageOptionsDialog"/>.
  /// </summary>
  public LanguageOptionsDialog(RCE rce, LanguageIdentity identity) : base(rce)
  {
    Title = string.Format(Localization.LocalizeString("{0} Options", 502), identity.GetDetailedTitle());
    // A height of -1 leaves the height to the layout; only the width is fixed.
    Size = new Size(550, -1);

    _options = new LanguageOptionsPanel(identity);

    Content = new TableLayout
    {
      Style = "dialogs.tableContent",
      Rows =
      {
        _options,
        null,
        new StackLayout
        {
          Style = "dialogs.horizRightStackLayout",
          Items = { m_restoreDefaultsbutton, null, m_okbutton, m_cancelbutton }
        }
      }
    };

    // Runs after _options exists, because the override also styles the panel.
    UpdateStyle(rce);
  }

  public override void UpdateStyle(RCE rce)
  {
    base.UpdateStyle(rce);
    _options.UpdateStyle(rce);
  }

  protected override Task UpdateOptions(RCE b)
  {
    _options.UpdateOptions();
    return Task.CompletedTask;
  }

  protected override Task ResetOptions(RCE b)
  {
    _options.ResetOptions();
    return Task.CompletedTask;
  }

  #endregion
}
