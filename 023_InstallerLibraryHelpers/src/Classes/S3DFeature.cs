using Aladdin.HASP;

namespace InstallerLibrary.Helpers.Classes
{
    /// <summary>
    /// A licensed feature: its licence is read from the HASP key
    /// </summary>
    public class S3DFeature
    {
        // No vendor code is held here, so the key can only refuse.
        private const string _VendorCode = "";

        private readonly Hasp _Hasp;

        public S3DFeature() : this(0)
        {
        }

        public S3DFeature(int featureId)
        {
            _Hasp = new Hasp(HaspFeature.FromFeature(featureId));
        }

        public string Name { get; set; }

        public string ReadingError { get; set; }

        /// <summary>
        /// Result of the last FlushLicense; no licence until it has run.
        /// </summary>
        public HaspStatus Status { get; private set; } = HaspStatus.HaspNotFound;

        /// <summary>
        /// Logs in to the key for this feature and logs out again, keeping the result in Status
        /// </summary>
        public void FlushLicense()
        {
            Status = _Hasp.Login(_VendorCode);
            if (Status == HaspStatus.StatusOk)
                _Hasp.Logout();
        }
    }
}
