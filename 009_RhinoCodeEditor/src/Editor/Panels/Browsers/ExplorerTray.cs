/*
 * Supplies the explorer tray's library by building an ItemsLibrary over the given storage site,
 * directory and language, and declares a context menu type for the tray.
 */
using System;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using RhinoCodeEditor.Menus;

namespace RhinoCodeEditor.Editor.Panels.Browsers
{
  internal partial class ExplorerTray
  {
    /// <inheritdoc/>
    protected override ILibrary CreateLibrary(IStorageSite site, Uri directory, LanguageSpec languageSpec)
    {
      return new ItemsLibrary(site, directory, languageSpec);
    }

    private sealed class ExploreMenu : CommandContextMenu
    {
    }
  }
}
