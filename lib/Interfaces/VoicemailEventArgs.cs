using System;

namespace Interfaces
{
    /// <summary>
    /// Message counts of the voicemail box; null when the box does not tell.
    /// </summary>
    public class VoicemailEventArgs : EventArgs
    {
        public int? MessageCount { get; set; }
        public int? NewMessageCount { get; set; }
    }
}
