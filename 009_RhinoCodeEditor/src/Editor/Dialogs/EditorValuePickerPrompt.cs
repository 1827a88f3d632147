using RhinoCodeEditor.Dialogs;

namespace RhinoCodeEditor.Editor.Dialogs;

/// <summary>
/// Lists the selector's values; picking one closes the prompt.
/// </summary>
class EditorValuePickerPrompt<TSelector> : Prompt
    where TSelector : IPromptPickValueSelector
{
    public EditorValuePickerPrompt(RCE rce, TSelector selector)
        : base(rce)
    {
        m_title.Text = selector.Prompt;
        m_input.Visible = false;
        SetItems(selector.GetValueItems());
    }
}
