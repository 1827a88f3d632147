/*
 * Holds a named byte payload, given directly or loaded from the storage that RhinoCode creates for
 * a URI.
 */
using System;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodePlatform.Projects.Plugin;

internal sealed class BuildFile
{
  #region properties

  public string Name { get; }
  public byte[] Bytes { get; }

  public BuildFile(string name, byte[] bytes)
  {
    Name = name;
    Bytes = bytes;
  }

  public BuildFile(Uri uri)
  {
    var storage = RhinoCode.StorageSites.CreateStorage(uri);
    // When no storage is created for the URI, Name and Bytes stay null and ToString returns an
    // empty string.
    if (storage is null) return;

    Name = storage.Title;

    var result = storage.Load();
    Bytes = result.Data.Bytes;
  }

  #endregion

  /// <inheritdoc />
  public override string ToString()
  {
    return Name ?? string.Empty;
  }
}
