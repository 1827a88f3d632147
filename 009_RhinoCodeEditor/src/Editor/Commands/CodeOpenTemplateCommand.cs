/*
 * Defines an editor command that opens a script template, together with the prompt item that lists
 * it and the argument struct it carries. The template constructor fills in the title, description
 * and icon from the template. It also sets Enabled from the readiness of the latest language found
 * for the template. ExecuteWith checks that the template exists in storage before adding it to the
 * active state. It logs the exception and shows a localized notice if adding fails. Execute(args)
 * runs the base Execute inside a using scope of an ArgsProvider built from this command and the
 * args.
 */
using Eto.Drawing;
using Eto.Forms;

using RhinoCodeEditor.Dialogs;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.UI;

using Path = System.IO.Path;
using RhinoCodeEditor.Themes;
using RhinoCodeEditor.Commands;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands
{
#nullable enable
    [CommandId("rhinocode.editor.openTargetCode")]
    internal class CodeOpenTemplateCommand :
        WithEditorReadyCommand,
        IOpenTemplateCommand
    {
        /// <summary>
        /// Optional base location; when set, the prompt item shows the template's path relative to
        /// it.
        /// </summary>
        public Uri? Base { get; }

        public OpenTemplateArgs? Arguments { get; set; }


        public CodeOpenTemplateCommand()
        {
        }

        public CodeOpenTemplateCommand(Template template)
            : this(null, template)
        { }

        public CodeOpenTemplateCommand(Uri? baseUri, Template template)
        {
            Base = baseUri;
            Title = $"{template.Title} @ {template.Uri}";
            Description = string.Format(Localization.LocalizeString("Open Script From {0}", 268), template.Uri);
            Arguments = new OpenTemplateArgs { Template = template };

            IconId = Theme.GetIconId(template.LanguageSpec);

            // If no language matches the template, Enabled keeps its default value.
            if (RhinoCode.Languages.QueryLatest(template) is ILanguage lang)
                Enabled = lang.Status.IsReady;
        }

        public override CommandPromptItem CreatePromptItem()
            => new TargetCodeCommandPromptItem(this);

        /// <summary>
        /// Does nothing when Arguments or its Template is null.
        /// </summary>
        public override async Task ExecuteWith(RCE rce)
        {
            if (Arguments is not null)
            {
                var template = Arguments.Value.Template;
                
                if (template is not null)
                {
                    // A template missing from storage gets a localized error and is never added.
                    if (!RhinoCode.StorageSites.Exists(template))
                    {
                        rce.ShowError(string.Format(Localization.LocalizeString("Can not find script at {0}", 269), template.Uri));
                        return;
                    }
                    try
                    {
                        // AddAfterActive from the arguments is passed through in the add options.
                        rce.ActiveState.AddCode(template, new() { AddAfterActive = Arguments.Value.AddAfterActive });
                    }
                    catch (Exception e)
                    {
                        // The full exception goes to the log, while the user sees only a generic
                        // localized message.
                        RhinoCode.Logger.Error($"Error opening code | {e}");
                        rce.NotifyError(Localization.LocalizeString("Error opening script", 270));
                    }
                }
            }
        }

        public void Execute(OpenTemplateArgs args)
        {
            // The provider is disposed as soon as base.Execute returns.
            using (new ArgsProvider<OpenTemplateArgs>(this, args))
                base.Execute();
        }


        private class TargetCodeCommandPromptItem : CommandPromptItem
        {
            protected readonly Label _filePathLabel;

            public TargetCodeCommandPromptItem(CodeOpenTemplateCommand command)
                : base(command)
            {

                _filePathLabel = new Label
                {
                    Font = SystemFonts.Default(12),
                    TextColor = SystemColors.DisabledText,
                    TextAlignment = TextAlignment.Left,
                };

                if (command.Arguments?.Template is Template template)
                {
                    m_titleLabel.Text = template.Title;

                    if (template.Uri is Uri uri)
                    {
                        // A path relative to Base is shown only when it differs from the title, so
                        // the same text is not displayed twice.
                        if (command.Base?.MakeRelativeUri(uri) is Uri relUri)
                        {
                            var relPath = relUri.ToString();
                            if (relPath != template.Title) _filePathLabel.Text = $"({relPath})";
                        }
                        else
                        {
                            // File URIs show their local path; any other URI shows its absolute
                            // form.
                            var path = uri.IsFile ? uri.LocalPath : uri.AbsoluteUri;

                            _filePathLabel.Text = $"({path})";
                        }
                    }
                }

                // A single row holds the icon, the title and the path label, left to right.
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
                    }
                };

                // Horizontal spacing only; padding is the style value horizontally and 5
                // vertically.
                m_layout.Spacing = new((int)RCEStyle.LayoutSpacing, 0);
                m_layout.Padding = new((int)RCEStyle.LayoutPadding, 5);

                Content = m_layout;
            }
        }
    }

    /// <summary>
    /// Carries the template to open and whether to insert it after the active item.
    /// </summary>
    internal readonly struct OpenTemplateArgs
    {
        public Template Template { get; init; }
        public bool AddAfterActive { get; }
    }
#nullable restore
}
