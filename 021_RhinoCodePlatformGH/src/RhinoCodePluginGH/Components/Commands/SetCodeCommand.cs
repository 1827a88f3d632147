/*
 * Editor command that replaces the active code's text with the editor's selected template. It asks
 * for confirmation only when the code already has text; it does nothing when there is no active
 * code or no selected template, and declining the prompt keeps the existing text.
 */
using Rhino.Runtime.Code;

using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH.Commands;

namespace RhinoCodePluginGH.Components.Commands
{
    internal class SetCodeCommand : BaseCommand
    {
        public SetCodeCommand(IScriptObject scriptObj) : base(scriptObj)
        {
            Title = "Set Template";
            Description = "Use template code for this component script";
        }

        public override void OnCommandExecute(RhinoCodeEditor.CodeEditor rce)
        {
            var code = rce.ActiveCode;
            if (code is not null)
            {
                var template = rce.SelectedTemplate;
                if (template is not null)
                {
                    if (!string.IsNullOrEmpty(code.Text) && !rce.PromptQuestion("Are you sure you want to replace existing code with template?"))
                        return;

                    code.Text.Set(template.Text);
                }
            }
        }
    }
}
