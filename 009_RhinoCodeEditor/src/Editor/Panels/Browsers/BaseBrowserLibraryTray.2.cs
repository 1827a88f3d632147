using Eto.Drawing;
using Eto.Forms;

using Rhino.Runtime.Code;

using RhinoCodeEditor.Data;
using RhinoCodeEditor.Editor.Forms;

namespace RhinoCodeEditor.Editor.Panels.Browsers
{
  /// <summary>
  /// Defines a tray definition for all browsers.
  /// </summary>
  abstract partial class BaseBrowserLibraryTray<TTargetLibrary, TPath, TCode> : BaseBrowserTreeTray
    where TTargetLibrary : class, ILibrary
    where TPath : ILibraryPath
    where TCode : ICode
  {
    #region Nested Types

    /// <summary>
    /// Represent a Library item in the tree.
    /// </summary>
    protected class LibraryRootItem : LibraryPathItem
    {
      #region Properties

      /// <summary>
      /// Gets the current expand state for this item.
      /// </summary>
      public ExpandStates GetExpandStates() => GetStateSet();

      #endregion
    }

    #endregion
  }
}
