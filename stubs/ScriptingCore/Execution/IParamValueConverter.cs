// Stands in for the scripting runtime's parameter value converter: the type a script parameter names its converter by, known by its identity, casting values in and out.
using Rhino.Runtime.Code.Display;

namespace Rhino.Runtime.Code.Execution
{
  public interface IParamValueConverter
  {
    ParamConverterIdentity Id { get; }
    ParamType TargetType { get; }
    string TypeName { get; }
    string Category { get; }
    string Description { get; }
    ImageSet Image { get; }

    bool Cast(ConvertDirection direction, object data, out object target);
  }
}
