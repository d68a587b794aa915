using System;

namespace Interfaces
{
    /// <summary>
    /// Status tells whether the pickup group is active; the numbers name a call ringing in it.
    /// </summary>
    public class PickupGroupArgs : EventArgs
    {
        public bool Status { get; set; }
        public string CallerNumber { get; set; }
        public string CalledNumber { get; set; }
    }
}
