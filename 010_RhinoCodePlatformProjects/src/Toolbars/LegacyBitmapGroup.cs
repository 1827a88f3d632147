using Rhino.Runtime.Code.Serialization;

namespace RhinoCodePlatform.Projects.Toolbars;

// ReSharper disable once CheckNamespace

/// <summary>
/// Represents a resource group for toolbar icons.
/// </summary>
public sealed class LegacyBitmapGroup : LegacyBitmapGroup<LegacyBitmapSection>
{
  /// <summary>
  /// Gets a read-only empty instance of <see cref="LegacyBitmapGroup"/>.
  /// </summary>
  public static LegacyBitmapGroup Empty { get; } = new LegacyBitmapGroup();

  /// <summary>
  /// Private so Empty stays the only parameterless instance outside deserialization; all three
  /// sections start empty.
  /// </summary>
  [DataConstructor]
  private LegacyBitmapGroup() 
    : base(LegacyBitmapSection.Empty, LegacyBitmapSection.Empty, LegacyBitmapSection.Empty) { }
}
