// Stands in for the scripting runtime's uri identities: a uri as the path it names with environment variables expanded.
using System;

namespace Rhino.Runtime.Code.Identity
{
  public static class UriIdentities
  {
    public static string ExpandPath(this Uri uri) =>
      Environment.ExpandEnvironmentVariables(uri.IsAbsoluteUri && uri.IsFile ? uri.LocalPath : Uri.UnescapeDataString(uri.OriginalString));
  }
}
