using System.Diagnostics.CodeAnalysis;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// Placeholder converter instance used when trying to get an inexistent
/// converter from a .rhp, broken installation, etc.
/// This will throw when cast is called with a human readable message.
/// </summary>
public sealed class MissingConverter : ParamValueConverter
{
  /// <summary>
  /// Indentifier for <see cref="MissingConverter"/>.
  /// </summary>
  public static ParamConverterIdentity Identity { get; } = new ParamConverterIdentity(
    new Guid("7ce94192-989e-445c-a0c8-7e4ebeb174ea"),
    name: "Missing Converter!",
    category: "teltera.gh1.rhino");

  /// <summary>
  /// Message to be displayed when cast is tried.
  /// </summary>
  public string MissingMessage { get; private set; } = string.Empty;

  /// <summary>
  /// Unknown converter identifier.
  /// </summary>
  public Guid ConverterId { get; private set; } = Guid.Empty;

  /// <summary>
  /// Regular <see cref="MissingConverter"/> constructor.
  /// </summary>
  public MissingConverter(Guid converterId, string message)
    : base(Identity, ParamType.Any)
  {
    // Holds the unknown id and message so that ToString and any cast attempt report what was
    // missing.
    ConverterId = converterId;
    MissingMessage = message;
  }

  /// <inheritdoc/>
  public override bool Cast(
    ConvertDirection direction,
    object? data,
    [NotNullWhen(true)] out object? target) =>
    throw new ParamConverterException(MissingMessage);

  #region Overrides
  /// <inheritdoc/>
  public override string ToString() => $"Missing Converter {ConverterId}";
  #endregion
}
