/*
 * Declares the explorer, templates and examples browser trays, each binding the base explorer tray
 * to its own directory, open, add, rename and remove commands and reporting its tray kind. The
 * examples tray fills the directory slot with the plain base command type. The templates tray also
 * nests its template entry and library types.
 */
using Rhino.Runtime.Code.Storage;
using RhinoCodeEditor.Editor.Commands;

namespace RhinoCodeEditor.Editor.Panels.Browsers
{
  internal partial class ExplorerTray : BaseExplorerTray<
    ExplorerChangeDirectoryCommand,
    ExplorerOpenItemCommand,
    ExplorerAddItemCommand,
    ExplorerRenameItemCommand,
    ExplorerRemoveItemCommand>
  {
    public override BrowsersTray TrayType => BrowsersTray.Explorer;
  }

  internal sealed partial class TemplatesTray : BaseExplorerTray<
    TemplatesChangeDirectoryCommand,
    TemplatesOpenItemCommand,
    TemplatesAddItemCommand,
    TemplatesRenameItemCommand,
    TemplatesRemoveItemCommand>
  {
    public override BrowsersTray TrayType => BrowsersTray.Templates;

    public class StoredTemplate : StorageEntry
    {
    }

    public partial class ItemsLibrary : StorageSiteMutableFastLibrary<StoredTemplate>
    {
    }
  }

  internal partial class ExamplesTray : BaseExplorerTray<
    BaseCommand,
    ExamplesOpenItemCommand,
    ExamplesAddItemCommand,
    ExamplesRenameItemCommand,
    ExamplesRemoveItemCommand>
  {
    public override BrowsersTray TrayType => BrowsersTray.Examples;
  }
}
