// Stands in for the scripting runtime's load and store dialogs asked by language: the storages a language's specifiers name (their extensions) as the dialog's filters.
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Storage
{
  public static class StorageSiteContextSpecifiers
  {
    public static IStorage Store(this IStorageSiteContext context, IEnumerable<ILanguageSpecifier> specifiers, string prompt, string title) =>
      context.Store(specifiers.Select(ToFilter).Where(f => f is not null).ToArray(), prompt, title);

    public static IStorage Load(this IStorageSiteContext context, IEnumerable<ILanguageSpecifier> specifiers, string prompt) =>
      context.Load(specifiers.Select(ToFilter).Where(f => f is not null).ToArray(), prompt);

    static IStorageFilter ToFilter(ILanguageSpecifier specifier) => specifier switch
    {
      UriExtensionLanguageSpecifier u => new StorageUriExtensionFilter(u.Description, new[] { u.Extension }),
      StorageExtensionLanguageSpecifier s => new StorageUriExtensionFilter(s.Extension, new[] { s.Extension }),
      _ => null,
    };
  }
}
