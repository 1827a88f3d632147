/*
 * Web view editor that can toggle a developer mode.
 */
namespace RhinoCodeEditor.Editor;

interface IWebViewEditor
{
  void ToggleDevMode();
}
