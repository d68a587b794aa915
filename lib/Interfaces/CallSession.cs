namespace Interfaces
{
    public static class CallSession
    {
        /// <summary>
        /// IDLE: ringing, not yet answered. DIALING: outgoing call in progress.
        /// </summary>
        public enum CallState
        {
            IDLE,
            DIALING,
            CONNECTED,
            LOCALHELD,
            REMOTEHELD,
            RELEASED
        }
    }
}
