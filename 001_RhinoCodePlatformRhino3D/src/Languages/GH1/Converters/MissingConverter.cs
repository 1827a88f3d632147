/*
 * Records the id of a converter that is not available and a message, and accepts any parameter
 * type. Every Cast, in either direction, throws a ParamConverterException carrying that message,
 * so the mismatch surfaces when data is converted.
 */
using System;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1.Converters
{
  /// <summary>
  /// Custom converter for tracing exception during converter mismatch.
  /// </summary>
  public sealed class MissingConverter : ParamValueConverter
  {
    public static ParamConverterIdentity Identity { get; } = new ParamConverterIdentity(
      new Guid("7CE94192-989E-445C-A0C8-7E4EBEB174EA"),
      "Missing Converter!",
      "teltera.converter.gh1"
    );

    public Guid ConverterId { get; private set; } = Guid.Empty;
    public string MissingMessage { get; private set; } = string.Empty;

    public MissingConverter(Guid converterId, string message) : base(Identity, ParamType.Any)
    {
      ConverterId = converterId;
      MissingMessage = message;
    }

    public override bool Cast(ConvertDirection direction, object data, out object target)
    {
      throw new ParamConverterException(MissingMessage);
    }

    /// <summary>
    /// Identifies the instance by the recorded id rather than by the shared identity's name.
    /// </summary>
    public override string ToString()
    {
      return $"Missing Converter {ConverterId}";
    }
  }
}
