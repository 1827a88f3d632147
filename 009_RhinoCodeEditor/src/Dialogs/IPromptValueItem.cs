/*
 * A prompt text, plus checking and applying a typed string value.
 */
using Rhino.Runtime.Code;

namespace RhinoCodeEditor.Dialogs;

interface IPromptValueItem
{
    string Prompt { get; }
    Result CanSelect(string value);
    void Select(string value);
}
