// Stands in for the scripting runtime's non-generic language base that every language derives from.
namespace Rhino.Runtime.Code.Languages
{
  public abstract class Language
  {
  }
}
