/*
 * Renames a script's file on its storage site, taking the script from supplied CodeArgs or else
 * from the active script. It resolves the code's URI, language id and storage site, then shows an
 * EditScriptDialog for the new name. It moves the file to that name within the same directory.
 * Missing storage, a cancel or a move failure ends the command; a move failure is also logged.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using Rhino.UI;

using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Dialogs;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.renameCode", Keys.None, true, true)]
internal sealed class CodeRenameCommand : WithCodeWriteCommand, ICommandWithArgs<CodeArgs>
{
	#region Fields

	CodeArgs? ICommandWithArgs<CodeArgs>.Arguments { get; set; }

	public void Execute(CodeArgs args)
	{
		using (new ArgsProvider<CodeArgs>(this, args))
			Execute();
	}

	#endregion

	public CodeRenameCommand()
	{
		Title = Localization.LocalizeString("Rename", 275);
		Description = Localization.LocalizeString("Rename active script", 276);
	}

	public override Task ExecuteWith(RCE rce)
	{
		Uri? storageSiteUri = null;
		IStorageSite? iStorageSite = null;
		LanguageIdentity? langId = null;

		ICode? selectedCode = null;
		var argsCode = ((ICommandWithArgs<CodeArgs>)this).Arguments;
		// Supplied args take priority, and their code must have a URI or a warning ends the
		// command. The read-only check applies only to the active-code path below.
		if (argsCode.HasValue)
		{
			selectedCode = argsCode.Value.TargetCode;
			langId = RhinoCode.Languages.QueryRegistered().QueryLatest(selectedCode).Id;
			if (selectedCode.Uri is { } lastUri)
			{
				storageSiteUri = lastUri;
				iStorageSite = RhinoCode.StorageSites.OfUri(lastUri).FirstOrDefault();
			}
			else
			{
				rce.NotifyWarning(Localization.LocalizeString("Storage uri is invalid", 277));
				return Task.CompletedTask;
			}
		}
		else
		{
			// read the current code from the editor
			var activeCode = rce.ActiveState.ActiveCode?.Code;
			if (activeCode is not null)
			{
				// error out if the code (library) file is on read only
				if (activeCode.Storage.IsReadOnly)
				{
					rce.NotifyWarning(Localization.LocalizeString("Script storage is read-only", 278));
					return Task.CompletedTask;
				}

				selectedCode = activeCode;
				langId = activeCode.Language.Id;
				storageSiteUri = activeCode.Storage.Uri;

				// get the active code storage location
				iStorageSite = RhinoCode.StorageSites.OfUri(storageSiteUri).FirstOrDefault();
			}
		}

		// No active code, or a URI that no storage site claims, ends the command without a notice.
		if (iStorageSite is null)
			return Task.CompletedTask;

		EditScriptDialog renameDlg;
		// The dialog gets the explorer's library when one is available; both forms disallow
		// relative paths.
		if (rce.Browser.Explorer.TryGetLibrary(out var activeLibrary))
		{
			renameDlg = new EditScriptDialog(rce, langId, activeLibrary, selectedCode)
			{
				Title = "Rename " + selectedCode.Title,
				AllowRelativePath = false
			};
		}
		else
		{
			renameDlg = new EditScriptDialog(rce, langId, selectedCode)
			{
				Title = "Rename " + selectedCode.Title,
				AllowRelativePath = false
			};
		}

		renameDlg.ShowModal();

		if (renameDlg.Canceled)
		{
			return Task.CompletedTask;
		}

		try
		{
			// Keeps the old directory and replaces only the file name with the dialog script's
			// title, e.g. a script at C:\s\a.py renamed to b.py moves to C:\s\b.py.
			Uri target = new Uri(
				System.IO.Path.Combine(
					System.IO.Path.GetDirectoryName(storageSiteUri!.ToPath())!,
					renameDlg.Script!.Title));

			iStorageSite.Move(storageSiteUri!, target);
		}
		catch (Exception ex)
		{
			// The log records both the old URI and the requested title.
			RhinoCode.Logger.Error($"Error renaming file {storageSiteUri} -> \"{renameDlg.Script.Title}\" | {ex}");
			rce.NotifyError(Localization.LocalizeString("Error renaming file", 279));
		}

		return Task.CompletedTask;
	}
}
