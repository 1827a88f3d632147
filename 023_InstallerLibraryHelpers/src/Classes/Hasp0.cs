namespace InstallerLibrary.Helpers.Classes
{
    /// <summary>
    /// Default non used feature
    /// </summary>
    internal class Hasp0 : S3DFeature
    {
        /// <summary>
        /// Feature id 0 is used only to query the HASP key status.
        /// </summary>
        public Hasp0() : base(0)
        {
        }
    }
}
