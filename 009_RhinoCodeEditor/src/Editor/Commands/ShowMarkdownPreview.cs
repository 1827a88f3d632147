/*
 * Command that switches the active markdown document to its preview. It is enabled for any
 * markdown and highlighted while the preview is shown.
 */
using Rhino.Runtime.Code.Languages;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands
{
  [CommandId("editor.showMarkdownPreview")]
  sealed class ShowMarkdownPreview : WithCodeCommand
  {
    public ShowMarkdownPreview()
    {
      Title = "Show Markdown Preview".Localize();
      Description = "Show markdown preview".Localize();
    }

    public override void ExecuteWith(RCE rce)
    {
      rce.Codes.Editors.ShowPreviewContext();
    }

    public override void UpdateState(RCE rce)
    {
      base.UpdateState(rce);
      if (rce.ActiveState.ActiveCode?.Code is { } code)
      {
        // Unlike the editor command, read-only markdown still qualifies, since previewing does not
        // change the text.
        Enabled &= LanguageSpec.Markdown.Matches(code.Language.Id);

        // Lit when enabled and the document is not in its editing view.
        Highlighted = Enabled && ! rce.Codes.Editors.IsEditing(code);
      }
    }
  }
}
