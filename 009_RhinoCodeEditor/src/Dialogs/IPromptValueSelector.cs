/*
 * Two prompt contracts, each with its prompt text. The first checks a typed value with CanSelect
 * and selects it; the second supplies items to pick from.
 */
using Eto.Drawing;
using Rhino.Runtime.Code;
using RhinoCodeEditor.Editor;

namespace RhinoCodeEditor.Dialogs;

interface IPromptGetValueSelector
{
  string Prompt { get; }
  Result CanSelect(string value);
  void Select(string value);
}

interface IPromptPickValueSelector
{
  string Prompt { get; }
  IEnumerable<PromptItem> GetValueItems();
}
