/*
 * Event data for one call: id, state, direction, failure reason, remote number and name, our
 * number, and the Fake and HasChildren flags.
 */
using System;

namespace Interfaces
{
    public class CallStateArgs : EventArgs
    {
        public string CallId { get; set; }
        public CallSession.CallState State { get; set; }
        public DIRECTION Direction { get; set; }
        public IsPhone.Phone.Call_FailureReason CallFailureReason { get; set; }
        public string RemoteNumber { get; set; }
        public string RemoteName { get; set; }
        public string OurNumber { get; set; }
        public bool Fake { get; set; }
        public bool HasChildren { get; set; }
    }
}
