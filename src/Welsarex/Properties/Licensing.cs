// Reports no license: none is available and none enables a backend, so CoreManager loads both
// lines.
namespace Welsarex.Properties
{
    public static class Licensing
    {
        public static bool IsLicenseAvailable => false;
        public static bool IsEnabledSIP => false;
        public static bool IsEnabledCTI => false;
    }
}
