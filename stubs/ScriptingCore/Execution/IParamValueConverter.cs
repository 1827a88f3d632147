// Stands in for the scripting runtime's parameter value converter: the type a script parameter names its converter by (no member is called yet).
namespace Rhino.Runtime.Code.Execution
{
  public interface IParamValueConverter
  {
  }
}
