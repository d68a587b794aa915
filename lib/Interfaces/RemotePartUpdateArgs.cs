using System;

namespace Interfaces
{
    /// <summary>
    /// RemotePart is the new remote SIP URI of the call whose id is UUID.
    /// </summary>
    public class RemotePartUpdateArgs : EventArgs
    {
        public string CallId { get; set; }
        public string RemotePart { get; set; }
        public string UUID { get; set; }
    }
}
