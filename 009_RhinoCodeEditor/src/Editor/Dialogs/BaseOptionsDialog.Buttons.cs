namespace RhinoCodeEditor.Editor.Dialogs;

abstract partial class BaseOptionsDialog
{
  /// <summary>
  /// OK applies the options to the editor and submits, Cancel closes without applying, and
  /// Restore Defaults resets the shown values without closing.
  /// </summary>
  protected BaseOptionsDialog(RCE rce) : base(rce)
  {
    m_okbutton = new Button { Text = Rhino.UI.Localization.LocalizeString("OK", 477), Style = "dialogs.button" };
    m_cancelbutton = new Button { Text = Rhino.UI.Localization.LocalizeString("Cancel", 687), Style = "dialogs.button" };
    m_restoreDefaultsbutton = new Button { Text = "Restore Defaults".Localize(), Style = "dialogs.button" };

    m_okbutton.Click += async (s, e) =>
    {
      await UpdateOptions(m_rce);
      Submit();
    };
    m_cancelbutton.Click += (s, e) => Cancel();
    m_restoreDefaultsbutton.Click += async (s, e) => await ResetOptions(m_rce);

    DefaultButton = m_okbutton;
    AbortButton = m_cancelbutton;
  }
}
