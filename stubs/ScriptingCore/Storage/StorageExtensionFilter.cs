// Stands in for the scripting runtime's storage extension filter: storages known by file extension (given without the dot).
using System.Linq;

namespace Rhino.Runtime.Code.Storage
{
  public sealed class StorageExtensionFilter : IStorageExtensionFilter
  {
    public string Description { get; }
    public string[] Extensions { get; }
    public bool IsReadOnly { get; }

    public StorageExtensionFilter(string description, params string[] extensions) : this(description, false, extensions) { }

    public StorageExtensionFilter(string description, bool isReadOnly, params string[] extensions)
    {
      Description = description;
      IsReadOnly = isReadOnly;
      Extensions = extensions.Select(e => e.TrimStart('.')).ToArray();
    }
  }
}
