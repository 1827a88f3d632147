/*
 * Supplies the examples tray's library: CreateLibrary builds an ItemsLibrary over the given site,
 * directory and language, and that library turns each code item into an example entry through
 * StoredExample.Create.
 */
using System;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodeEditor.Editor.Panels.Browsers
{
  internal sealed partial class ExamplesTray
  {
    /// <inheritdoc/>
    protected override ILibrary CreateLibrary(IStorageSite site, Uri directory, LanguageSpec languageSpec)
    {
      return new ItemsLibrary(site, directory, languageSpec);
    }
    public partial class ItemsLibrary : StoredFastLibrary<StoredExample>
    {
      protected override StoredExample CreateEntry(ICode code)
      {
        return StoredExample.Create(this, code);
      }
    }
  }
}
