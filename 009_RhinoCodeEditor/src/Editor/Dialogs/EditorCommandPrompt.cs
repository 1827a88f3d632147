/*
 * Fixes the generic command prompt to BaseCommand, passing the RCE through.
 */
using RhinoCodeEditor.Editor.Commands;

namespace RhinoCodeEditor.Editor.Dialogs;

internal sealed class EditorCommandPrompt : EditorCommandPrompt<BaseCommand>
{
  public EditorCommandPrompt(RCE rce) : base(rce) { }
}
