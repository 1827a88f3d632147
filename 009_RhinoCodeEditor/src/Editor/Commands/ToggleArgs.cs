/*
 * Carries one read-only flag, fixed at construction, saying whether to show.
 */
using Eto.Forms;

namespace RhinoCodeEditor.Editor.Commands;

internal struct ToggleArgs(bool show)
{
  public bool Show { get; } = show;
}
