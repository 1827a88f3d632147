using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Serialization;

namespace RhinoCodePlatform.Projects.Toolbars;

/// <summary>
/// Defines a set of legacy bitmaps for all configurations and archetypal bitmap sizes of a project.
/// </summary>
public class LegacyBitmapSet : ImageSet<LegacyBitmapGroup, LegacyBitmapGroup>, ILegacyBitmapSet, ISerializable
{
  #region constants

  /// <summary>
  /// An empty bitmap set.
  /// </summary>
  public static LegacyBitmapSet Empty { get; } = new LegacyBitmapSet();

  #endregion

  #region methods

  /// <summary>
  /// Data constructor.
  /// </summary>
  [DataConstructor]
  protected LegacyBitmapSet() : base(LegacyBitmapGroup.Empty, LegacyBitmapGroup.Empty) {}

  /// <inheritdoc />
  ILegacyBitmapGroup ILegacyBitmapSet.Light => Light;

  /// <inheritdoc />
  ILegacyBitmapGroup ILegacyBitmapSet.Dark => Dark;

  /// <inheritdoc />
  bool ILegacyBitmapSet.HasImage => HasImage;

  #endregion
}
