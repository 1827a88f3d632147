// Stands in for the scripting runtime's storage filter match: a uri whose extension is one of the filter's.
using System;
using System.Linq;

namespace Rhino.Runtime.Code.Storage
{
  public static class StorageFilterMatches
  {
    public static bool Matches(this StorageExtensionFilter filter, Uri uri) =>
      uri is not null && filter.Extensions.Any(e => string.Equals(e, uri.GetEndpointExt()?.TrimStart('.'), StringComparison.OrdinalIgnoreCase));
  }
}
