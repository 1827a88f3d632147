/*
 * Defines the project tray's tree nodes: library and path nodes report whether their item is
 * missing, using the negation of Where and the last recorded missing message. A shared base for
 * library-path nodes compares two nodes by base equality plus matching library site and language
 * spec.
 */
using System.Linq;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;

namespace RhinoCodeEditor.Editor.Panels.Browsers
{
  internal sealed partial class ProjectTray : BaseBrowserLibraryTray<IProject, ProjectPath, ProjectCode>, IOptionsControl, IStatedControl
  {   
    private class ProjectLibraryItem : ProjectLibBase, IMissableItem
    {
      public bool IsMissing => !(Item as RCELanguageLibrary).Where();
      /// <summary>
      /// LastOrDefault gives null when no missing message has been recorded.
      /// </summary>
      public string MissingMessage => (Item as RCELanguageLibrary).MissingMessage.LastOrDefault();
    }
    private class ProjectPathItem : LibraryPathItem, IMissableItem
    {
      public bool IsLibraryPath => Item is ILibraryPath;
      public bool IsMissing => !Item.Where();
      public string MissingMessage => Item.MissingMessage.LastOrDefault();
    }
    private abstract class ProjectLibBase : LibraryPathItem<ILibraryPath>
    {
      public ILanguageLibrary Library => Item.Library;

      /// <summary>
      /// The &amp;&amp; chain short-circuits, so the casts on other run only after base equality
      /// has passed.
      /// </summary>
      public override bool Equals(IExpandable other) =>
        base.Equals(other) &&
        Library.Site == (other as ProjectLibBase).Library.Site &&
        Library.LanguageSpec == (other as ProjectLibBase).Library.LanguageSpec;
    }
  }
}
