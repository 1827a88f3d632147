using RhinoCodeEditor.Dialogs;

namespace RhinoCodeEditor.Editor.Dialogs;

/// <summary>
/// Asks for a value the selector accepts.
/// </summary>
class EditorValuePrompt<TSelector> : Prompt
    where TSelector : IPromptGetValueSelector
{
    public EditorValuePrompt(RCE rce, TSelector selector)
        : base(rce)
    {
        AcceptValue(selector.Prompt, selector.CanSelect, selector.Select);
        UpdateTheme();
    }
}
