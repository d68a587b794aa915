// The licence check stays in force: no licence is held here, so none is available and
// none enables a backend.
namespace Welsarex.Properties
{
    public static class Licensing
    {
        public static bool IsLicenseAvailable => false;
        public static bool IsEnabledSIP => false;
        public static bool IsEnabledCTI => false;
    }
}
