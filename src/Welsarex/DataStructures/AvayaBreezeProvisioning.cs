using Welsarex.DialPlan;

namespace Welsarex.DataStructures
{
    /// <summary>
    /// The Avaya Breeze provisioning JSON: settings copied by name to and from SettingsProperty,
    /// each with its read-only flag, and the search dial-plan rules.
    /// </summary>
    public class AvayaBreezeProvisioning
    {
        public bool ShowKeypad { get; set; }
        public bool WindowsStartup { get; set; }
        public bool ShowQuickCallSidebar { get; set; }
        public bool ShowQuickAccess { get; set; }
        public bool IsReadOnlyShowKeypad { get; set; }
        public bool IsReadOnlyWindowsStartup { get; set; }
        public bool IsReadOnlyShowQuickCallSidebar { get; set; }
        public bool IsReadOnlyShowQuickAccess { get; set; }
        public DialPlanRule[] SearchRules { get; set; } = new DialPlanRule[0];
        public bool IsReadOnlySearchRules { get; set; }
    }
}
