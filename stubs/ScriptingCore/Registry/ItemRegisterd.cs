// Stands in for the scripting runtime's registry notice: an item (a language, a platform) was registered.
namespace Rhino.Runtime.Code.Registry
{
  public delegate void ItemRegisterd<T>(T item);
}
