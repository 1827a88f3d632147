/*
 * Holds one named output file as raw bytes, either given directly or loaded from a storage URI.
 */
using Rhino.Runtime.Code;

namespace RhinoCodePlatform.Rhino3D.Projects.Plugin;

internal sealed class BuildFile
{
  public string Name { get; }
  public byte[] Bytes { get; }

  public BuildFile(string name, byte[] bytes)
  {
    Name = name;
    Bytes = bytes;
  }

  /// <summary>
  /// If no storage is created for the URI, Name and Bytes stay null and ToString returns an empty
  /// string.
  /// </summary>
  public BuildFile(Uri uri)
  {
    if (RhinoCode.StorageSites.CreateStorage(uri) is { } storage)
    {
      Name = storage.Title;
      Bytes = storage.Load().Data.Bytes;
    }
  }

  /// <inheritdoc />
  public override string ToString() => Name ?? string.Empty;
}
