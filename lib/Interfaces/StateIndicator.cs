namespace Interfaces
{
    /// <summary>
    /// The line's feature states: do not disturb, remote office, call forwarding, simultaneous ring.
    /// </summary>
    public class StateIndicator
    {
        public bool DNDIsActive { get; set; }
        public bool DNDIsRingSplash { get; set; }
        public bool RemoteOfficeIsActive { get; set; }
        public string RemoteOfficePhoneNumber { get; set; }
        public bool CallForwardingIsActive { get; set; }
        public string CallForwardingPhoneNumber { get; set; }
        public bool CallForwardingIsRingSplash { get; set; }
        public bool SimultanRingIsActive { get; set; }
    }
}
