using Eto.Drawing;
using Eto.Forms;
using RhinoCodeEditor.Editor.Controls;
using Rhino.Runtime.Code.Languages;
using RhinoCodeEditor.Extensions;

namespace RhinoCodeEditor.Editor.Dialogs;

/// <summary>
/// The Editor Options dialog box.
/// </summary>
sealed class EditorOptionsDialog : BaseOptionsDialog
{
    private readonly TabControl _tabCtrl = new TabControl();
    private readonly DialogStatusTray _statusTray;
    
    /// <summary>
    /// Shared options are announced as changed only after a confirmed close, so cancelling sends no
    /// notification.
    /// </summary>
    public static void ShowDialog(RCE rce)
    {
        using var diag = new EditorOptionsDialog(rce);
        diag.ShowModal();

        if (!diag.Canceled)
        {
            RCE.OnSharedOptionsChanged();
        }
    }
    
    private EditorOptionsDialog(RCE rce) : base(rce)
    {
        Title = Rhino.UI.Localization.LocalizeString("Options", 494);
        // A height of -1 lets the dialog size its height to its content at a fixed 550 width.
        Size = new Size(550, -1);
        Styles.Add<Button>("dialogs.pythonButton", ct => ct.Size = new Size(18, 18));

        var buttonPanel = new StackLayout
        {
            Style = "dialogs.horizRightStackLayout",
            Padding = new Padding(10, 10),
            Items = 
            { 
                m_restoreDefaultsbutton, 
                null, 
                m_okbutton, 
                m_cancelbutton 
            }
        }; 
        
        _statusTray = new DialogStatusTray(rce, true);
        _tabCtrl.Pages.Add(new TabPageGeneral(rce));
        
        // Tabs are grouped by language family, newest version first within each family, e.g. a 3.x
        // page comes before a 2.x page.
        foreach (var languageId in RCE.EditableRegisteredLanguages
            .WherePasses(rce.ActiveState.LanguageSpec)
            .Select(e => e.Id)
            .OrderBy(i => i.Taxon.Family)
            .ThenByDescending(i => i.Version)
        )
        {
            _tabCtrl.Pages.Add(new TabPageLanguage(rce, languageId));
        }

        Content = new TableLayout
        {
            Rows = 
            {
                new TableRow
                {
                    ScaleHeight = true,
                    Cells =
                    {
                        new Panel
                        {
                            Padding = new Padding(10, 10),
                            Content = _tabCtrl
                        }
                    }
                },
                buttonPanel,
                _statusTray
            }
        };

        // Runs after all pages exist so each tab gets the current theme.
        UpdateStyle(rce);

        // Takes the same path the tab page builds, table then first row then first cell, to find
        // the options panel; if the layout changes, nothing is awaited.
        _tabCtrl.SelectedIndexChanged += async (s, e) =>
        {
            if (_tabCtrl.SelectedPage.Content is not TableLayout pageLayout)
            {
                return;
            }
            
            if (pageLayout.Rows.FirstOrDefault() is not { } row)
            {
                return;
            }

            if (row.Cells.FirstOrDefault() is not { } cell)
            {
                return;
            }
            
            // Check if the first control is the LanguageOptionsPanel and then await
            // when the language is ready and post text to the status tray.
            if (cell.Control is LanguageOptionsPanel langOptsPanel)
            {
                var responder = _statusTray.CreateStatusResponder(langOptsPanel.LanguageSpec);
                // The wait reports progress through the status tray, so the user sees when the
                // language is still loading.
                await rce.WaitLanguageReadyAsync(langOptsPanel.LanguageSpec, responder);
            }
        };
    }

    /// <summary>
    /// Updates the visual styles (light/dark theme).
    /// </summary>
    public override void UpdateStyle(RCE rce)
    {
        base.UpdateStyle(rce);

        foreach (var page in _tabCtrl.Pages.OfType<BaseTabPageOptions>())
        {
            page.UpdateStyle(rce);
        }
        
        _statusTray.UpdateTheme();
    }

    /// <summary>
    /// Called when the <b>OK</b> button is clicked, to sync the options entered in the dialog with
    /// the rest of the script editor.
    /// </summary>
    protected override async Task UpdateOptions(RCE rce)
    {
        // Pages are saved one at a time; each language page waits until its language is ready, so
        // saving can pause on a language that is still loading.
        foreach (var page in _tabCtrl.Pages.OfType<BaseTabPageOptions>())
        {
            // Check if the page is a language page and then await
            // when the language is ready and post text to the status tray.
            if (page is TabPageLanguage langPage)
            {
                var responder = _statusTray.CreateStatusResponder(langPage.LanguageId);
                await rce.WaitLanguageReadyAsync(langPage.LanguageId, responder);
            }
            
            page.UpdateOptions();
        }
    }

    /// <summary>
    /// Restore default options and update GUI controls.
    /// </summary>
    protected override Task ResetOptions(RCE rce)
    {
        (_tabCtrl.SelectedPage as BaseTabPageOptions)?.ResetOptions();
        return Task.CompletedTask;
    }
}
