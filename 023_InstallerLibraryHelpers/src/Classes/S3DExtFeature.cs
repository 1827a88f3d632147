namespace InstallerLibrary.Helpers.Classes
{
    /// <summary>
    /// A feature listed online or installed as a package
    /// </summary>
    public class S3DExtFeature
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public int RhinoVersion { get; set; }
    }
}
