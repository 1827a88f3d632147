/*
 * Command that switches the active markdown document to its editing view. It is enabled only for
 * writable markdown and highlighted while that view is shown.
 */
using Rhino.Runtime.Code.Languages;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands
{
  [CommandId("editor.showMarkdownEditor")]
  sealed class ShowMarkdownEditor : WithCodeCommand
  {
    public ShowMarkdownEditor()
    {
      Title = "Show Markdown Editor".Localize();
      Description = "Show markdown editor".Localize();
    }

    public override void ExecuteWith(RCE rce)
    {
      rce.Codes.Editors.ShowEditContext();
    }

    public override void UpdateState(RCE rce)
    {
      base.UpdateState(rce);
      // With no active code, the base enablement stands and Highlighted is left as it was.
      if (rce.ActiveState.ActiveCode?.Code is { } code)
      {
        // Read-only markdown is excluded because it cannot be edited.
        Enabled &= LanguageSpec.Markdown.Matches(code.Language.Id)
          && !code.Text.IsReadOnly;

        // Lit only when enabled and the document is currently being edited.
        Highlighted = Enabled && rce.Codes.Editors.IsEditing(code);
      }
    }
  }
}
