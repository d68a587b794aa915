// Stands in for the device-management server: it hands over the configuration that the server would,
// read from the file named by the appSettings key "DeviceManagementConfig" (Broadsoft XML or Breeze
// JSON, by PlatformType; a relative name is taken from the program's folder). Empty: no server. It has
// no device-management user or password.
using System;
using System.Configuration;
using System.IO;

namespace Welsarex.Settings
{
    public static class Provisioning
    {
        public static string ProvisioningConfigXml
        {
            get
            {
                string file = ConfigurationManager.AppSettings["DeviceManagementConfig"];
                return string.IsNullOrEmpty(file) ? string.Empty : File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file));
            }
        }

        public static string DeviceManagementUser => string.Empty;
        public static string DeviceManagementPwd => string.Empty;
    }
}
