// Stands in for the package tool's manifest: the package's name, version and metadata, written as manifest.yml.
using System.Collections.Generic;
using System.IO;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace Yak
{
  public class Manifest
  {
    public string Name { get; set; }
    public string Version { get; set; }
    public List<string> Authors { get; set; }
    public string Description { get; set; }
    public string License { get; set; }
    public string Url { get; set; }
    public List<string> Keywords { get; set; }

    public void WriteYaml(string path)
    {
      var serializer = new SerializerBuilder()
        .WithNamingConvention(CamelCaseNamingConvention.Instance)
        .ConfigureDefaultValuesHandling(DefaultValuesHandling.OmitNull)
        .Build();
      File.WriteAllText(path, serializer.Serialize(this));
    }
  }
}
