using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Welsarex.DialPlan
{
    /// <summary>
    /// Rewrites a number matching Pattern (a regular expression) with Replacement, for one Purpose.
    /// </summary>
    public class DialPlanRule
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public DialPlanManager.Purpose Purpose { get; set; }
        public string Pattern { get; set; }
        public string Replacement { get; set; }
    }
}
