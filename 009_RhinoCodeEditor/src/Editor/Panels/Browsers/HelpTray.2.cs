/*
 * Manages a help tree node whose contents depend on a library filter. The node remembers the last
 * filter it saw; a new filter makes it call Reduce and add one placeholder child.
 * ShowExpandMessage adds an expandable placeholder, while ExpandAsync adds a non-expandable one
 * and returns the node's expansion task.
 */
using System.Threading.Tasks;
using Eto.Forms;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Editing;

namespace RhinoCodeEditor.Editor.Panels.Browsers
{
  internal sealed partial class HelpTray : BaseBrowserLibraryTray<EditorLibrary, EditorLibraryPath, ICode>
  {
    private partial class HelpTreePathItem : LibraryPathItem
    {
      public EditorLibraryFilter LastFilter => lastFilter;
      public EditorLibrary Library => Item as EditorLibrary;

      public void ShowExpandMessage(EditorLibraryFilter filter)
      {
        // An equal filter leaves the node untouched, so repeated calls keep the current
        // placeholder.
        if(!(lastFilter == filter))
        {
          lastFilter = filter;
          Reduce();
          Add(new TreeItem() { Expanded = false, Expandable = true });
        }
      }

      public Task ExpandAsync(EditorLibraryFilter filter)
      {
        // A repeat call with the same filter while expansion is still pending shares the pending
        // task instead of starting over.
        if(lastFilter == filter && !expandTask.IsCompleted) return expandTask;
        lastFilter = filter;

        Reduce();

        Add(new TreeItem() { Expanded = false, Expandable = false });
        return expandTask;
      }

      public void Reduce()
      {
        // Also resets the expansion task to a completed one, so the next ExpandAsync call is not
        // short-circuited by a stale task.
        Remove(1);
        expandTask = Task.CompletedTask;
      }
    }
  }
}
