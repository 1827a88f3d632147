using System;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Serialization;
using RhinoCodePlatform.GH.Display;

namespace RhinoCodePlatform.Projects.Toolbars;

/// <summary>
/// Defines a compiled component bitmap group.
/// </summary>
public interface ILegacyBitmapGroup : ISerializable
{
    /// <summary>
    /// Gets the image collection for standard mode.
    /// </summary>
    ILegacyBitmapSection S { get; }

    /// <summary>
    /// Gets the image collection for normal mode.
    /// </summary>
    ILegacyBitmapSection N { get; }

    /// <summary>
    /// Gets the image collection for light mode.
    /// </summary>
    ILegacyBitmapSection L { get; }

    /// <summary>
    /// Try to add image for the corresponding GUID to all the image collections
    /// </summary>
    /// <param name="id">Id of the component.</param>
    /// <param name="image_S">Standard mode image to be added.</param>
    /// <param name="image_N">Normal mode image to be added.</param>
    /// <param name="image_L">Light mode image to be added.</param>
    /// <returns>True if successful</returns>
    bool TryAddImage(Guid id, RenderedSet image_S, RenderedSet image_N, RenderedSet image_L);

    /// <summary>
    /// Try get the index of the image with the corresponding GUID.
    /// </summary>
    /// <param name="id">Guid to search for.</param>
    /// <param name="index">Index of the found image if successful</param>
    /// <returns>If successful return true.</returns>
    bool TryGetIndex(Guid id, out int index);
}

/// <summary>
/// Defines a compiled component bitmap collection.
/// </summary>
public interface ILegacyBitmapSection : ISerializable
{
    /// <summary>
    /// Gets the byte[] of the image collection.
    /// </summary>
    /// <returns></returns>
    byte[] GetData();

    /// <summary>
    /// Adds an image to the collection.
    /// </summary>
    /// <param name="bitmap">Target bitmap.</param>
    /// <param name="index">Index of the grasshopper component or custom index.</param>
    void AddImage(Bitmap bitmap, int index);
}
