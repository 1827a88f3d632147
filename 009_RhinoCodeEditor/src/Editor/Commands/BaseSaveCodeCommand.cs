/*
 * Base for editor commands that save a script, sharing one static routine that picks how to store
 * it from its stored status. Save-as and never-stored scripts go through the launch options'
 * storage site. Modified scripts are written back in place, and read-only storage is logged and
 * skipped. Any other status is reported as already saved, and failures are logged with the
 * exception and shown as an error notice.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;
using Rhino.UI;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Commands;

abstract class BaseSaveCodeCommand : WithCodeWriteCommand
{
    protected BaseSaveCodeCommand()
    {
        StateScope = StateScope.AnyCodeChange;
    }

    #region static methods

    protected static void SaveCode(RCE rce, IStateCode stateCode, bool saveAs = false)
    {
        var code = stateCode.Code;
        var status = code.StoredStatus;
        // Save-as always goes through the storage site, even for scripts already stored; with no
        // site configured nothing happens.
        if (saveAs)
        {
            var site = rce.LaunchOptions.StorageSite;
            if (site is not null)
            {
                try
                {
                    using var context = site.Open(rce, ThemeRegistry.StorageSiteTheme);
                    var storage = context.Store(
                        code.Language.LanguageSpecifiers,
                        Localization.LocalizeString("Save Script As", 232),
                        code.Title);
                    // When Store returns null the script is left as it was.
                    if (storage is not null)
                    {
                        code.Store(storage);
                    }
                }
                catch (Exception ex)
                {
                    RhinoCode.Logger.Error($"Error saving code as | {ex}");
                    rce.NotifyError(Localization.LocalizeString("Error saving script as", 233));
                }
            }
        }
        else if (status == StorageStatus.None)
        {
            // A script never stored is handled like save-as, only with the plain save title.
            var site = rce.LaunchOptions.StorageSite;
            if (site is not null)
            {
                try
                {
                    using var context = site.Open(rce, ThemeRegistry.StorageSiteTheme);
                    var storage = context.Store(
                        code.Language.LanguageSpecifiers,
                        Localization.LocalizeString("Save Script", 234),
                        code.Title);
                    if (storage is not null)
                    {
                        code.Store(storage);
                    }
                }
                catch (Exception ex)
                {
                    RhinoCode.Logger.Error($"Error saving code | {ex}");
                    rce.NotifyError(Localization.LocalizeString("Error saving script", 235));
                }
            }
        }
        else if (status > StorageStatus.Unknown && code.Storage.IsReadOnly)
        {
            // Reached only for statuses above Unknown whose storage is read-only; this is logged,
            // and the user gets no notice.
            RhinoCode.Logger.Error(Localization.LocalizeString("Error saving script | script storage is read-only", 236));
            return;
        }
        else if (StorageStatus.Modified == status)
        {
            // Modified scripts with writable storage are written back to their existing storage
            // without a prompt.
            try
            {
                code.Store();
            }
            catch (Exception ex)
            {
                RhinoCode.Logger.Error($"Error saving code | {ex}");
                rce.NotifyError(Localization.LocalizeString("Error saving script", 237));
            }
        }
        else
        {
            // Any status not matched above ends here.
            rce.NotifyOk(Localization.LocalizeString("Script is already saved", 238));
        }
    }

    #endregion
}
