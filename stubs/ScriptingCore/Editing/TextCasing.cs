// Stands in for the scripting runtime's text casings an editor transforms a selection to.
namespace Rhino.Runtime.Code.Editing
{
  public enum TextCasing
  {
    Upper,
    Lower,
    Title,
    Camel,
    Snake,
    Kebab,
  }
}
