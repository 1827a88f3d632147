// Stands in for the scripting runtime's parameter value converter: the type a script parameter names its converter by, known by its identity.
namespace Rhino.Runtime.Code.Execution
{
  public interface IParamValueConverter
  {
    ParamConverterIdentity Id { get; }
  }
}
