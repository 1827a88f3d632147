// Stands in for the scripting runtime's storable contract: an item that may have a storage.
namespace Rhino.Runtime.Code.Storage
{
  public interface IStorable
  {
    IStorage Storage { get; }
  }
}
