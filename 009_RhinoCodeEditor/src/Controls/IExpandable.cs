/*
 * Tree grid item whose children are of its own expandable type, with a sameness test between
 * items.
 */
namespace RhinoCodeEditor.Controls;

interface IExpandable<TExpandable> : ITreeGridItem where TExpandable : IExpandable<TExpandable>
{
  IEnumerable<TExpandable> Expandables { get; }

  bool IsSameExpandable(IExpandable<TExpandable> other);
}
