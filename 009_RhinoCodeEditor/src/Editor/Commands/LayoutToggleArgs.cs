/*
 * Carries a show-or-hide flag for an editor layout toggle.
 */
using RhinoCodeEditor.Ai;

namespace RhinoCodeEditor.Editor.Commands;

struct EditorLayoutToggleArgs(bool show)
{
    public bool Show { get; } = show;
}
