/*
 * Defines JSON-serializable records: a package's id and version as strings, filled from a
 * RuntimePackage or left empty for deserialization, and a machine architecture written as its enum
 * name, defaulting to X64.
 */
using System;
using System.Runtime.InteropServices;
using System.Text.Json.Serialization;

namespace Rhino.Runtime.Code.Languages.IronPython2
{
  public class PackageInfo
  {
    [JsonPropertyName("id")]
    public string Id { get; set; }

    [JsonPropertyName("version")]
    public string Version { get; set; }

    public PackageInfo() { }

    public PackageInfo(RuntimePackage package)
    {
      Id = package.Id;
      Version = package.Version.ToString();
    }
  }

  public class MachineInfo
  {
    [JsonPropertyName("arch")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public Architecture Architecture { get; set; } = Architecture.X64;
}
}
