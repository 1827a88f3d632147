using Rhino.Runtime.Code.Serialization;

namespace RhinoCodePlatform.Projects.Toolbars;

/// <summary>
/// Defines the legacy toolbar bitmaps of a project for light and dark display.
/// </summary>
public interface ILegacyBitmapSet : ISerializable
{
    /// <summary>
    /// Gets the bitmaps for light display.
    /// </summary>
    ILegacyBitmapGroup Light { get; }

    /// <summary>
    /// Gets the bitmaps for dark display.
    /// </summary>
    ILegacyBitmapGroup Dark { get; }

    /// <summary>
    /// Gets whether any bitmap was added.
    /// </summary>
    bool HasImage { get; }
}
