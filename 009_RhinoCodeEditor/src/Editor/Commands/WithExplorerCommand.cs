/*
 * Base for explorer commands that add, rename and remove scripts and paths in a mutable storage
 * library. Each static helper shows a dialog or a confirmation, then calls Add, Move or Remove,
 * and shows an error when the call reports failure. ExplorerAddMenu builds a menu of languages
 * whose items run AddCode. Commands read their library and target from typed command arguments
 * through the TryGet helpers. They are disabled only while code is restoring, playing, debugging
 * or profiling.
 */
using Eto.Forms;
using RhinoCodeEditor.Menus;
using RhinoCodeEditor.Editor.Panels.Explorers;
using RhinoCodeEditor.Editor.Dialogs;
using RhinoCodeEditor.Extensions;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Registry;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RhinoCodeEditor.Editor.Commands
{
    abstract class WithExplorerCommand : BaseCommand
    {
        /// <summary>
        /// Lists each editable registered language by id; choosing one awaits AddCode with this
        /// menu's library, path, callback and templates. The theme is applied after the items are
        /// built.
        /// </summary>
        protected sealed class ExplorerAddMenu : CommandContextMenu
        {
            public ExplorerAddMenu(
                RCE rce,
                IStorageSiteMutableLibrary storedLib,
                ILibraryPath path,
                Func<EditScriptDialog.ScriptData, Task> addAction,
                IEnumerable<Template> templates = null)
            {
                BuildLanguageMenu(
                    this,
                    RCE.EditableRegisteredLanguages.
                    Select(static e => e.Id),
                    async (LanguageIdentity language) =>
                    {
                        await AddCode(rce, storedLib, path, language, addAction, templates);
                    },
                    commandText: "{0}");

                UpdateTheme();
            }
        }

        /// <summary>
        /// Shows the new-script dialog, waits until the language is ready, then writes the script.
        /// An empty script receives the language's default code text, is added to the library and
        /// is passed to addAction. Cancel returns before any waiting. A language that no longer
        /// resolves is reported as missing. Any exception from adding or from the callback is
        /// logged and shown as a generic error.
        /// </summary>
        public static async Task AddCode(
            RCE rce,
            IStorageSiteMutableLibrary storedLib,
            ILibraryPath path,
            LanguageIdentity identity,
            Func<EditScriptDialog.ScriptData, Task> addAction,
            IEnumerable<Template> templates = null)
        {
            // Only templates that match the language are offered. For example, three templates
            // with one match give a one-element array, and null templates pass null to the dialog.
            var templatesArray = templates?.
                Where(c => c.LanguageSpec.Matches(identity)).
                Select(static c => new TemplateScript(c)).
                ToArray();

            // Find a new code name
            var dlg = new EditScriptDialog(rce, identity, storedLib, path, templatesArray)
            {
                Title = string.Format(Localization.LocalizeString("Add New {0}", 58), identity.GetTitle()),
                AllowRelativePath = true
            };
            dlg.ShowModal();
            if (dlg.Canceled)
            {
                return;
            }

            // Waiting comes after the dialog, so a cancel never waits for the language.
            await rce.WaitLanguageReadyAsync(identity);

            try
            {
                // Write new code file
                if (RhinoCode.Languages.QueryLatest(identity) is { } language)
                {
                    if (!dlg.Script.HasText())
                    {
                        dlg.Script.Text = language.CreateCode().Text;
                    }
                    storedLib.Add(dlg.Script);

                    await addAction(dlg.Script);
                }
                else
                {
                    rce.NotifyMissingLanguage(identity);
                }
            }
            catch (Exception addEx)
            {
                RhinoCode.Logger.Error($"Error adding code | {addEx}");
                rce.NotifyError(Localization.LocalizeString("Error adding script", 59));
            }
        }

        /// <summary>
        /// Moves the library entry from the path's uri to the uri from the dialog. Cancel does
        /// nothing, and a false result from Move shows an error.
        /// </summary>
        public static void RenamePath(
            RCE rce,
            IStorageSiteMutableLibrary storedLib,
            ILibraryPath path)
        {
            var dlg = new EditPathDialog(rce, storedLib, path)
            {
                Title = string.Format(Localization.LocalizeString("Rename {0}", 316), path.Uri.GetEndpointTitle())
            };
            dlg.ShowModal();
            if (dlg.Canceled)
            {
                return;
            }

            if (!storedLib.Move(path.Uri, dlg.Uri))
            {
                rce.NotifyError(Localization.LocalizeString("Error renaming path", 317));
            }
        }

        /// <summary>
        /// Deletes only after a Yes answer, and a false result from Remove shows an error.
        /// </summary>
        public static void RemovePath(
            RCE rce,
            IStorageSiteMutableLibrary storedLib,
            ILibraryPath path)
        {
            if (rce.PromptQuestion(string.Format(Localization.LocalizeString("Are you sure you want to delete \"{0}\"?", 318), path.Uri)) == DialogResult.Yes)
            {
                if (!storedLib.Remove(path.Uri))
                {
                    rce.NotifyError(Localization.LocalizeString("Error removing path", 319));
                }
            }
        }

        /// <summary>
        /// Acts only when the code's language resolves among the registered languages, and
        /// otherwise returns silently. Relative paths are disallowed here, unlike in AddCode. The
        /// move goes from the code's uri to the uri of the dialog's script.
        /// </summary>
        public static void RenameItem(
            RCE rce,
            IStorageSiteMutableLibrary storedLib,
            ICode code)
        {
            if (RhinoCode.Languages.QueryRegistered().QueryLatest(code) is { } language)
            {
                var dlg = new EditScriptDialog(rce, language.Id, storedLib, code)
                {
                    Title = string.Format(Localization.LocalizeString("Rename {0}", 60), code.Title),
                    AllowRelativePath = false
                };
                dlg.ShowModal();
                if (dlg.Canceled)
                {
                    return;
                }

                // Allow Rename
                if (!storedLib.Move(code.Uri, dlg.Script.Uri))
                {
                    rce.NotifyError(Localization.LocalizeString("Error renaming script", 61));
                }
            }
        }

        /// <summary>
        /// A null library returns before the user is asked.
        /// </summary>
        public static void RemoveItem(
            RCE rce,
            IStorageSiteMutableLibrary storedLib,
            ICode code)
        {
            if (storedLib is null)
            {
                return;
            }

            if (rce.PromptQuestion(string.Format(Localization.LocalizeString("Are you sure you want to delete \"{0}\"?", 62), code.Title)) == DialogResult.Yes)
            {
                if (!storedLib.Remove(code.Uri))
                {
                    rce.NotifyError(Localization.LocalizeString("Error removing script", 63));
                }
            }
        }

        public override OptionsScope OptionsScope { get; protected set; }

        public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange;

        public override void UpdateOptions(RCE rce)
        {
        }

        /// <summary>
        /// Unlike WithEditorReadyCommand, the initializing and idle states and any unlisted state
        /// enable explorer commands; only the restoring and execution states disable them.
        /// </summary>
        public override void UpdateState(RCE rce)
        {
            var currentState = rce.ActiveState.CurrentState;
            switch (currentState)
            {
                case EditorState.RestoringCode:
                case EditorState.PlayingCode:
                case EditorState.PlayingForeverCode:
                case EditorState.DebuggingCode:
                case EditorState.ProfilingCode:
                    Enabled = false;
                    break;
                default:
                    Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// A relative path uri is resolved against the library's base uri, and an absolute uri is
        /// returned unchanged.
        /// </summary>
        protected static Uri GetAbsoluteUri(ILibrary library, ILibraryPath path)
        {
            var uri = path.Uri;
            if (!uri.IsAbsoluteUri)
            {
                uri = new Uri(library.Base, uri);
            }

            return uri;
        }

        /// <summary>
        /// Returns true only when this command takes explorer path arguments and has them set; the
        /// out values can still be null if the arguments carry null. On false, both out values are
        /// null.
        /// </summary>
        protected bool TryGetLibraryPathFromArgs(
            out IStorageSiteMutableLibrary storedLib,
            out ILibraryPath path)
        {
            storedLib = null;
            path = null;

            if (this is ICommandWithArgs<ExplorerPathCommandArgs> hasArgs && hasArgs.Arguments is { } args)
            {
                storedLib = args.StoredLibrary;
                path = args.Path;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same pattern for item arguments, giving the library and the code.
        /// </summary>
        protected bool TryGetLibraryCodeFromArgs(
            out IStorageSiteMutableLibrary storedLib,
            out ICode code)
        {
            storedLib = null;
            code = null;

            if (this is ICommandWithArgs<ExplorerItemCommandArgs> hasArgs && hasArgs.Arguments is { } args)
            {
                storedLib = args.StoredLibrary;
                code = args.Code;
                return true;
            }

            return false;
        }
    }
}
