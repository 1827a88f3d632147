/*
 * Registers Markdown as a non-executable text language and gives it an editor that switches
 * between a plain text area and a rendered preview. Markdown creates MarkdownCode objects, and
 * their Edit builds a MarkdownEditContext when the caller can accept a Panel. The context keeps
 * one outer panel. Its content is either the padded container holding the text area or the
 * MarkdownPreview renderer, and Edit and Preview swap between the two. Typing copies the text area
 * into the code's text, and the preview is rendered from that text.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

using Eto.Forms;
using Eto.Drawing;

using Rhino.Runtime.Code.Text;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Extensions;

using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Extensions;

namespace RhinoCodePlatform.Rhino3D.Languages.Markdown
{
    internal sealed class Markdown : Language<MarkdownCode>
    {
        public override LanguageIdentity Id { get; }

        public Markdown(LanguageIdentity identity) => Id = identity;

        public override LanguageCapabilities Capabilities { get; } = LanguageCapabilities.NonExecutableText;

        public sealed override IEnumerable<ILanguageSpecifier> Specifiers { get; } = StorageExtensionLanguageSpecifier.MarkdownSpecifiers;

        public override MarkdownCode CreateCode() => new MarkdownCode(this);

        /// <summary>
        /// Markdown has no library form, so both CreateLibrary overloads throw
        /// NotSupportedException.
        /// </summary>
        public override LanguageStoredLibrary CreateLibrary(Uri uri)
        {
            throw new NotSupportedException();
        }

        public override LanguageSourceLibrary CreateLibrary(string name)
        {
            throw new NotSupportedException();
        }
    }

    internal sealed class MarkdownCode : RhinoCodePlatform.Rhino3D.Languages.Text.TextCode
    {
        public MarkdownCode(ILanguage lang) : base(lang) { }

        /// <summary>
        /// Returns a context only when TControl is Panel or a type Panel derives from, such as
        /// Control, because the context's widget is a Panel. For any other control type it returns
        /// null. The cast through object is needed because the concrete context cannot be converted
        /// straight to the generic interface.
        /// </summary>
        public override IEditContext<TControl> Edit<TControl>(EditorOptions options, EditorTheme theme)
        {
            if (typeof(TControl).IsAssignableFrom(typeof(Eto.Forms.Panel)))
                return (IEditContext<TControl>) (object) new MarkdownEditContext(this, options, theme);

            return null;
        }
    }

    internal sealed class MarkdownEditContext : CodeEditContext<Panel, MarkdownCode>, IEditContextPreview
    {
        private static readonly EditorIdentity s_editorId = new EditorIdentity("Markdown", "teltera.webview.eto");

        /// <summary>
        /// The _panel and _container initializers run before this body, so both panels already
        /// exist here. The renderer is styled with the theme appearance, or its default when none
        /// is set, and rendered once, so the preview is ready even when the view opens in editing
        /// mode.
        /// </summary>
        public MarkdownEditContext(MarkdownCode code, EditorOptions options, EditorTheme theme) : base(s_editorId, code, options, theme)
        {
            _editor = new PureTextArea { Text = code.Text };
            if (theme.Font.HasValue)
                _editor.Font = theme.Font.Value.ToEtoFont();
            _editor.MouseDown += OnMouseDown;

            _renderer = new MarkdownPreview();
            _renderer.UpdateStyle(theme.Appearance.GetValueOrDefault());
            _renderer.Render(base.Code.Text);
            _renderer.ContextMenu += OnRendererContextMenu;
            _renderer.OpenCode += OnRendererOpenCode;
            // Subscribed after the initial Text assignment, so filling the area from code.Text
            // does not write the same text back into the code.
            _editor.TextChanged += OnTextChanged;

            _container.Content = _editor;

            // Null or empty text opens straight into the editor, and any existing text opens in
            // preview.
            IsEditing = string.IsNullOrEmpty(code.Text);
            if (IsEditing)
                _panel.Content = _container;
            else _panel.Content = _renderer;
        }

        public bool IsEditing { get; private set; }

        private readonly Panel _panel = new Panel();
        private readonly Panel _container = new Panel { Padding = new Padding(5, 5) };

        public override Panel GetWidget() => _panel;

        public override Task Find(TextSearchCriteria criteria) => Task.CompletedTask;

        public override Task ClearFind() => Task.CompletedTask;

        public override Task GotoFind(TextPosition position) => Goto(position);

        public override Task Goto(TextPosition position) => Task.CompletedTask;

        public override Task<TextPosition> GetPosition()
        {
            // Built from a fixed 1 and the caret's character index counted from the start of the
            // whole text, not from the start of its line.
            var position = new TextPosition(1, _editor.CaretIndex);
            return Task.FromResult(position);
        }

        public override Task<string> GetSelected()
        {
            string selectedText = _editor.SelectedText;
            return Task.FromResult(selectedText);
        }

        public override Task TransformSelectedToCase(TextCasing casing) => Task.CompletedTask;

        public override Task SetReadOnly(bool readOnly) => Task.CompletedTask;

        public override Task Break(TextPosition position) => Task.CompletedTask;

        public override Task BreakWithException(TextPosition position, string message, string description) => Task.CompletedTask;

        public override Task ClearBreak(TextPosition position) => Task.CompletedTask;

        public override Task ClearBreak() => Task.CompletedTask;

        public override Task FoldAll() => Task.CompletedTask;

        public override Task UnfoldAll() => Task.CompletedTask;

        public override Task FoldLevel(int level) => Task.CompletedTask;

        public override Task UnfoldLevel(int level) => Task.CompletedTask;

        public override Task FoldRegions() => Task.CompletedTask;

        public override Task UnfoldRegions() => Task.CompletedTask;

        /// <summary>
        /// Shows the text area. Calling it while already editing does nothing.
        /// </summary>
        public void Edit()
        {
            if (IsEditing)
                return;

            _panel.Content = _container;
            IsEditing = true;
        }

        /// <summary>
        /// Renders from Code.Text, which OnTextChanged keeps in step with the text area, so the
        /// preview shows the latest edits. Calling it while already previewing does nothing and
        /// skips the render.
        /// </summary>
        public void Preview()
        {
            if (IsEditing)
            {
                _renderer.Render(Code.Text);
                _panel.Content = _renderer;
                IsEditing = false;
            }
        }

        protected override Task SetFont(Rhino.Runtime.Code.Display.Font font)
        {
            _editor.Font = font.ToEtoFont();
            return Task.CompletedTask;
        }

        protected override Task SetMiniMap(bool minimap) => Task.CompletedTask;

        protected override Task SetAppearance(Appearance appearance)
        {
            // Restyles and renders again on the UI thread through InvokeAsync, so the shown
            // preview picks up the new appearance.
            return Application.Instance.InvokeAsync(() =>
            {
                _renderer.UpdateStyle(appearance);
                _renderer.Render(Code.Text);
            });
        }

        protected override Task SetErrorColors() => Task.CompletedTask;

        protected override Task SetLineNumbers(bool linenumbers) => Task.CompletedTask;

        protected override Task SetWhiteSpaces(bool whitespaces) => Task.CompletedTask;

        protected override Task SetWhiteSpaceIndents(bool whitespaceIndents) => Task.CompletedTask;

        protected override Task SetWhiteSpaceIndentSize(int indentSize) => Task.CompletedTask;

        protected override Task SetIndentationGuides(bool indentGuides) => Task.CompletedTask;

        protected override SupportRequest CreateSupportRequest()
        {
            // Reads SynchronizationContext.Current on the UI thread and wraps it in the request.
            // If that thread has no context, SupportRequest.Empty is returned instead.
            return Application.Instance.Invoke(() => SynchronizationContext.Current is null ? SupportRequest.Empty : new SupportRequest(SynchronizationContext.Current));
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            // Each change replaces the code's whole text with the text area's contents.
            Code.Text.Set(_editor.Text);
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // A press that includes the alternate button is marked handled and becomes this
            // context's own context-menu event, with an empty text range and both coordinates 0.
            if (e.Buttons.HasFlag(MouseButtons.Alternate))
            {
                e.Handled = true;
                OnContextMenu(new EditorContextMenuEventArgs(TextRange.Empty, 0, 0));
            }
        }

        private readonly MarkdownPreview _renderer;
        private readonly TextArea _editor;

        /// <summary>
        /// Both renderer handlers pass the renderer's open-code and context-menu requests on as
        /// this context's own events.
        /// </summary>
        private void OnRendererOpenCode(object sender, EditorContextOpenCodeArgs e)
        {
            OnOpenCode(e);
        }

        private void OnRendererContextMenu(object sender, EditorContextMenuEventArgs e)
        {
            OnContextMenu(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the four handlers attached in the constructor before base disposal, so
                // the text area and renderer stop calling into this context.
                _editor.MouseDown -= OnMouseDown;
                _editor.TextChanged -= OnTextChanged;
                _renderer.ContextMenu -= OnRendererContextMenu;
                _renderer.OpenCode -= OnRendererOpenCode;
            }

            base.Dispose(disposing);
        }
    }
}
