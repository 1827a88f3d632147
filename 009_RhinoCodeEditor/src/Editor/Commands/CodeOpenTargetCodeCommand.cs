/*
 * Opens one specific script, given as an ICode or a dropped URI, in the editor. Each instance can
 * carry its own CodeOpenArgs, which ExecuteWith passes to the static Open. The static drag helpers
 * set drop feedback and either open each dropped URI or hand the drop to a command named by the
 * dragged text. Open checks the storage, waits for the language and opens the item, notifying on
 * any failure. A nested prompt item shows a template's title with its path, relative to Base where
 * possible.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;
using Rhino.UI;

using RhinoCodeEditor.Dialogs;
using RhinoCodeEditor.Extensions;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Commands;

internal sealed class CodeOpenTargetCodeCommand : WithEditorReadyCommand, ICommandWithArgs<CodeOpenArgs>
{
	/// <summary>
	/// One shared argument instance is reused for every dropped-command call.
	/// </summary>
	private static readonly CodeOpenDroppedArgs s_openDroppedArgs = new();

	public static void UpdateFromDragArgs(RCE rce, DragEventArgs e)
	{
		e.Effects = DragEffects.Move;

		if (!e.SupportsDropDescription)
			return;

		// Without URIs the description shows the unknown-language text and the command lookup is
		// skipped.
		if (e.Data.Uris is null)
		{
			e.SetDropDescription("Unknown Language {0}");
			return;
		}

		// Dragged text is treated as a command id. If it resolves to a command taking
		// CodeOpenDroppedArgs, that command's title describes the drop; otherwise the drop reads
		// as an open.
		if (e.Data.Text is { } text && rce.ActiveCommands.Find(text) is ICommandWithArgs<CodeOpenDroppedArgs> command)
			e.SetDropDescription(command.Title);
		else
			e.SetDropDescription("Open {0}");
	}

	public static async Task OpenFromDragArgs(RCE rce, DragEventArgs e)
	{
		// A null URI list opens nothing. The text check sits inside the loop, so a matching
		// command runs once per URI, e.g. twice for two URIs, and those URIs are not opened here.
		// Other URIs open with AddAfterActive false.
		foreach (var uri in e.Data.Uris ?? Array.Empty<Uri>())
		{
			if (e.Data.Text is { } text && rce.ActiveCommands.Find(text) is ICommandWithArgs<CodeOpenDroppedArgs> command)
			{
				command.Execute(s_openDroppedArgs);
				continue;
			}

			await Open(rce, new CodeOpenArgs(new StorageEntry(uri), false));
		}
	}

	public static async Task Open(RCE rce, CodeOpenArgs args)
	{
		var code = args.Code;

		// Nonexistent storage stops here with a notice naming the URI, before any wait on the
		// language.
		if (!RhinoCode.StorageSites.Exists(code))
		{
			rce.NotifyError(string.Format(Localization.LocalizeString("Can not find script at {0}", 269), code.Uri));
			return;
		}

		await rce.WaitLanguageReadyAsync(code);

		try
		{
			OpenItem(rce, code, new AddOptions { AddAfterActive = args.AddAfterActive });
		}
		catch (Exception ex)
		{
			RhinoCode.Logger.Error($"Error opening code | {ex}");
			rce.NotifyError(Localization.LocalizeString("Error opening script", 270));
		}
	}

	public Uri? Base { get; }

	// Gen from type
	public CodeOpenTargetCodeCommand()
	{
	}

	// Gen from ICode
	public CodeOpenTargetCodeCommand(ICode icode)
		: this(null, icode)
	{
		// Commands built from an ICode are enabled up front, unlike the parameterless form.
		Enabled = true;
	}

	// Gen from ICode and Base Uri
	public CodeOpenTargetCodeCommand(Uri? baseUri, ICode icode)
	{
		// Base is used only by the prompt item, to show the code's path relative to it.
		Base = baseUri;
		Title = $"{icode.Title} @ {icode.Uri}";
		Description = string.Format(Localization.LocalizeString("Open Script From {0}", 268), icode.Uri);

		IconId = ThemeRegistry.ActiveTheme.GetIconId(icode.Uri);

		if (string.IsNullOrEmpty(IconId))
		{
			// non file uri
			IconId = ThemeRegistry.ActiveTheme.GetIconId(icode.LanguageSpec);
		}

		((ICommandWithArgs<CodeOpenArgs>)this).Arguments = new CodeOpenArgs(icode);
	}

	public override CommandPromptItem CreatePromptItem()
		=> new TargetCodePromptItem(this);

	public override async Task ExecuteWith(RCE rce)
	{
		// With no stored arguments, as after the parameterless constructor, nothing is opened.
		if (((ICommandWithArgs<CodeOpenArgs>)this).Arguments is { } args)
			await Open(rce, args);
	}

#region Fields

	CodeOpenArgs? ICommandWithArgs<CodeOpenArgs>.Arguments { get; set; }

	public void Execute(CodeOpenArgs args)
	{
		// The provider is disposed as soon as Execute returns, tying the given args to this one
		// call.
		using (new ArgsProvider<CodeOpenArgs>(this, args))
			Execute();
	}

#endregion

#region Prompt Item

	private sealed class TargetCodePromptItem : CommandPromptItem
	{
		private readonly Label _filePathLabel;

		public TargetCodePromptItem(CodeOpenTargetCodeCommand command)
			: base(command)
		{
			// Font size is 10 * 1.2 = 12, drawn in the disabled text color.
			_filePathLabel = new Label
			{
				Font = SystemFonts.Default(10 * 1.2f),
				TextColor = SystemColors.DisabledText,
				TextAlignment = TextAlignment.Left
			};

			// Only Template codes change the row: the title becomes the template title and the
			// path label is filled from its URI.
			if (command is ICommandWithArgs<CodeOpenArgs> i
				&& i.Arguments is { Code: Template template })
			{
				m_titleLabel.Text = template.Title;

				if (template.Uri is { } uri)
				{
					if (command.Base?.GetRelativeUri(uri) is { } relativeUri)
					{
						var relativePath = relativeUri.ToString();

						// When the relative path is exactly the title, the label stays empty so
						// the same name is not shown twice.
						if (relativePath != template.Title)
							_filePathLabel.Text = $"({relativePath})";
					}
					else
					{
						// Without a Base-relative form, file URIs show as local paths and other
						// URIs in full.
						var filePath = uri.IsFile ? uri.ToPath() : uri.AbsoluteUri;

						_filePathLabel.Text = $"({filePath})";
					}
				}
			}

			m_layout = new TableLayout
			{
				Rows =
				{
					new TableRow
					{
						Cells =
						{
							m_imageContainer,
							m_titleLabel,
							_filePathLabel
						}
					}
				},
				Spacing = new Size(Theme.LayoutSpacing, 0),
				Padding = new Padding(Theme.LayoutPadding, 5)
			};

			Content = m_layout;
		}
	}

#endregion
}
