// Stands in for the scripting runtime's storage set-up helpers: a storage's uri and title from one uri, and its starting state.
using System;
using System.IO;

namespace Rhino.Runtime.Code.Storage
{
  public abstract partial class Storage
  {
    /// <summary>The uri, and its last path segment as the title.</summary>
    protected void SetUriAndTitle(Uri uri)
    {
      Uri = uri;
      Title = Path.GetFileName(uri.AbsolutePath.TrimEnd('/'));
    }

    /// <summary>Storages here keep no state of their own to start (they are not watched until Events is on).</summary>
    protected void InitState(Uri uri) { }
  }
}
