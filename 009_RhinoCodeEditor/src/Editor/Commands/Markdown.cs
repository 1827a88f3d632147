/*
 * Two commands switch the active markdown document between its edit view and its preview view in
 * rce.Codes.Editors. Both are enabled only when the active code's language matches the markdown
 * spec, and editing also needs writable text. One highlights when IsEditing is true and the other
 * when it is false, so at most one is highlighted for a given code.
 */
using Eto.Forms;

using Rhino.Runtime.Code.Languages;

using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.showMarkdownEditor", Keys.None, true, true)]
sealed class ShowMarkdownEditorCommand : WithCodeCommand
{
  public ShowMarkdownEditorCommand()
  {
    Title = L("Show Markdown Editor");
    Description = L("Show markdown editor");
  }

  /// <summary>
  /// CodeReadonlyChange is listed here but not in the preview command, because this command's
  /// enabled state depends on code.Text.IsReadOnly.
  /// </summary>
  public override StateScope StateScope { get; protected set; } =
    StateScope.CurrentStateChange |
    StateScope.ActiveCodeChange |
    StateScope.PreviewChanged |
    StateScope.CodeReadonlyChange;

  public override Task ExecuteWith(RCE rce)
  {
    rce.Codes.Editors.ShowEditContext();
    return Task.CompletedTask;
  }

  public override void UpdateState(RCE rce)
  {
    base.UpdateState(rce);

    var code = rce.ActiveState.ActiveCode?.Code;
    if (code is not null)
    {
      Enabled = Enabled && (
        LanguageSpec.Markdown.Matches(code.Language.Id) &&
        !code.Text.IsReadOnly);
      // Highlighted only when enabled, so a read-only or non-markdown document never shows the
      // edit view as active.
      Highlighted = Enabled && rce.Codes.Editors.IsEditing(code);
    }
  }
}

[CommandId("editor.showMarkdownPreview", Keys.None, true, true)]
sealed class ShowMarkdownPreviewCommand : WithCodeCommand
{
  public ShowMarkdownPreviewCommand()
  {
    Title = L("Show Markdown Preview");
    Description = L("Show markdown preview");
  }

  public override StateScope StateScope { get; protected set; } =
    StateScope.CurrentStateChange |
    StateScope.ActiveCodeChange |
    StateScope.PreviewChanged;

  public override Task ExecuteWith(RCE rce)
  {
    rce.Codes.Editors.ShowPreviewContext();
    return Task.CompletedTask;
  }

  public override void UpdateState(RCE rce)
  {
    base.UpdateState(rce);

    var code = rce.ActiveState.ActiveCode?.Code;
    if (code is not null)
    {
      Enabled = Enabled &&
        LanguageSpec.Markdown.Matches(code.Language.Id);
      // Preview counts as active whenever the markdown code is not in the editing context.
      Highlighted = Enabled && !rce.Codes.Editors.IsEditing(code);
    }
  }
}
