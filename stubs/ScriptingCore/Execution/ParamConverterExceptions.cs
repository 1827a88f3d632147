// Stands in for the scripting runtime's parameter converter errors: a converter used in the wrong direction or missing, and a value it can not convert.
using System;

namespace Rhino.Runtime.Code.Execution
{
  public class ParamConverterException : Exception
  {
    public ParamConverterException(string message) : base(message) { }

    public static void AssertIncoming(IParamValueConverter converter, ConvertDirection direction)
    {
      if (direction != ConvertDirection.Incoming)
        throw new ParamConverterException($"\"{converter.Id.Name}\" converts incoming values only");
    }

    public static void AssertOutgoing(IParamValueConverter converter, ConvertDirection direction)
    {
      if (direction != ConvertDirection.Outgoing)
        throw new ParamConverterException($"\"{converter.Id.Name}\" converts outgoing values only");
    }
  }

  public class ParamConvertException : ParamConverterException
  {
    public ParamConvertException(Type dataType, IParamValueConverter converter)
      : this(dataType is null ? "null" : ParamType.GetTypeRepr(dataType, true), converter) { }

    public ParamConvertException(string dataRepr, IParamValueConverter converter)
      : base($"\"{dataRepr}\" can not be converted by \"{converter.Id.Name}\"") { }
  }
}
