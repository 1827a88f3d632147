// Stand-in for the HASP dongle API: no key is ever found, so every login is refused.
namespace Aladdin.HASP
{
    public enum HaspStatus
    {
        StatusOk = 0,
        HaspNotFound = 7
    }

    public class HaspFeature
    {
        public static HaspFeature FromFeature(int feature)
        {
            return new HaspFeature();
        }
    }

    public class Hasp
    {
        public Hasp(HaspFeature feature)
        {
        }

        // There is no dongle: the login is always refused.
        public HaspStatus Login(string vendorCode)
        {
            return HaspStatus.HaspNotFound;
        }

        public HaspStatus Logout()
        {
            return HaspStatus.StatusOk;
        }
    }
}
