/*
 * Declares two path-item types for the project tree: ProjectPathItem, whose IsLibraryPath is
 * always true, and ProjectLibBase, an abstract item over ILibraryPath that exposes a language
 * library.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Records;


using Eto.Drawing;
using Eto.Forms;

using Icons = RhinoCodeEditor.Resources.Icons;

using RhinoCodeEditor.Controls.Lists;
using RhinoCodeEditor.Controls.Showing;
using RhinoCodeEditor.Data;
using RhinoCodeEditor.Editor.Dialogs;
using RhinoCodeEditor.Editor.Panels.Browsers.Menus;
using RhinoCodeEditor.Editor.Panels.Browsers.Showing;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Panels.Browsers
{
  /// <summary>
  /// Defines a navigation tree of a library project for browsing.
  /// </summary>
  sealed partial class ProjectTray :
    BaseBrowserLibraryTray<IProject, IProjectPath, ProjectCode>,
    IStatedControl
  {
    #region Nested Types

    class ProjectPathItem : LibraryPathItem
    {
      public bool IsLibraryPath => true;
    }

    abstract class ProjectLibBase : LibraryPathItem<ILibraryPath>
    {
      /// <summary>
      /// Getter-only, so it can be assigned only in a constructor and cannot be replaced
      /// afterwards.
      /// </summary>
      public ILanguageLibrary Library { get; }
    }

    #endregion
  }
}
