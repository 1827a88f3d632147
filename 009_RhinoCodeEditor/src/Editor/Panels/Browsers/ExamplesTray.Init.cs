/*
 * Builds the examples tray by handing its base the localized title and the open, add, rename and
 * remove example commands, each found in the editor's active commands; example entries remember
 * the library they came from.
 */
using RhinoCodeEditor.Editor.Commands;

namespace RhinoCodeEditor.Editor.Panels.Browsers
{
  internal sealed partial class ExamplesTray
  {
    public ExamplesTray(RCE rce)
      : base(rce, LOC.STR("Examples"),
        rce.ActiveCommands.Find<ExamplesOpenItemCommand>(),
        rce.ActiveCommands.Find<ExamplesAddItemCommand>(),
        rce.ActiveCommands.Find<ExamplesRenameItemCommand>(),
        rce.ActiveCommands.Find<ExamplesRemoveItemCommand>())
    {
    }

    public partial class ItemsLibrary
    {
      public ItemsLibrary(IStorageSite site, Uri directory, LanguageSpec languageSpec) : base(site, directory, languageSpec) { }
    }

    /// <summary>
    /// An example script of the examples library.
    /// </summary>
    public sealed class StoredExample : StorageEntry
    {
      private StoredExample(Uri uri) : base(uri) { }

      public ItemsLibrary Library { get; private set; }

      /// <summary>
      /// An entry is made from the code's location alone; this is the only place Library is set,
      /// since both the constructor and the setter are private.
      /// </summary>
      public static StoredExample Create(ItemsLibrary library, ICode code) => new StoredExample(code.Uri) { Library = library };
    }
  }
}
