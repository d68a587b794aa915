// Configuration downloaded from the device-management server. There is no such server here,
// so every value stays empty.
namespace Welsarex.Settings
{
    public static class Provisioning
    {
        public static string ProvisioningConfigXml => string.Empty;
        public static string DeviceManagementUser => string.Empty;
        public static string DeviceManagementPwd => string.Empty;
    }
}
