using System.Collections.Generic;

namespace InstallerLibrary.Helpers.Classes
{
    /// <summary>
    /// Contents of a package manifest.yml, read with camelCase keys
    /// </summary>
    public class ManifestContent
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public List<string> Authors { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public List<string> Keywords { get; set; }
        public string Icon { get; set; }
    }
}
