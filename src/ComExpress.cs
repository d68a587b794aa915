/*
 * Holds call routing settings as static auto-properties shared by the whole process:
 * do-not-disturb, remote office, call forwarding and simultaneous ring.
 */
namespace Welsarex.Lync.CI.Manager
{
    // this class contains the shared call routing settings
    public static class ComExpress
    {
        // DND
        public static bool DND_IsActive { get; set; }
        public static bool DND_IsRingSplash { get; set; }

        // RemoteOffice
        public static bool RemoteOffice_IsActive { get; set; }
        public static string RemoteOffice_PhoneNumber { get; set; }

        // CallForwarding
        public static bool CallForwarding_IsActive { get; set; }
        public static bool CallForwarding_IsRingSplash { get; set; }

        public static string CallForwarding_PhoneNumber { get; set; }

        // Simultan signalisation
        public static bool SimultanRing_IsActive { get; set; }

        /// <summary>
        /// Runs before first member access, so both phone numbers read as empty rather than null
        /// until assigned; the bool settings start false.
        /// </summary>
        static ComExpress()
        {
            RemoteOffice_PhoneNumber = string.Empty;
            CallForwarding_PhoneNumber = string.Empty;
        }

    }
}
