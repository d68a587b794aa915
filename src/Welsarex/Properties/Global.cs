using System;
using System.Collections.Generic;
using Welsarex.Lync.CI.Manager;
using Welsarex.Settings;

namespace Welsarex.Properties
{
    public static class Global
    {
        public static string StartupFolder => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>True while the device-management server hands over a configuration.</summary>
        public static bool IsProvisioningActive => Provisioning.ProvisioningConfigXml.Length > 0;

        /// <summary>True once a conference bridge number or room web address is set.</summary>
        public static bool IsConferenceRoomAvailable => !string.IsNullOrEmpty(SettingsProperty.Instance.ConfBridgeNumber) || !string.IsNullOrEmpty(SettingsProperty.Instance.ConfRoomWebUrl);

        public static List<string> ActiveLanguages { get; } = new List<string> { "en" };
    }
}
