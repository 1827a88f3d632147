using System.Threading.Tasks;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Records;

using RhinoCodeEditor.Themes;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Data;

namespace RhinoCodeEditor.Editor.Panels.Browsers
{
  /// <summary>
  /// Defines a tray designed to organize help pages for 
  /// the code editor.
  /// </summary>
  sealed partial class HelpTray : BaseBrowserLibraryTray<EditorLibrary, EditorLibraryPath, ICode>
  {
    #region Nested Types

    /// <summary>
    /// A tree item for a help page. It narrows the base Library to EditorLibrary.
    /// </summary>
    partial class HelpTreePathItem : LibraryPathItem
    {
      #region Properties

      /// <summary>
      /// Gets the <see cref="EditorLibrary"/> this item is associated to.
      /// </summary>
      public EditorLibrary Library => (base.Library as EditorLibrary);

      #endregion

      #region Methods

      /// <summary>
      /// Completes synchronously. Help items have nothing to load when they are expanded.
      /// </summary>
      public Task ExpandAsync()
      {
        var source = new TaskCompletionSource<bool>();
        source.SetResult(true);

        return source.Task;
      }

      /// <summary>
      /// Returns true for any item that is not in the filtered state.
      /// </summary>
      public bool Refresh(string term)
      {
        // term must not be null, because its Length is read whenever the item is filtered.
        return (HasState(ExpandStates.IsFiltered) == false || 
          term.Length > 0 && term.Length == 0);
      }
      #endregion
    }

    #endregion
  }
}
