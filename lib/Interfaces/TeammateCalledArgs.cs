/*
 * Event data saying whether a teammate's call started or ended, with that call's id and numbers.
 */
using System;

namespace Interfaces
{
    public class TeammateCalledArgs : EventArgs
    {
        public enum Types
        {
            CALL_STARTED,
            CALL_ENDED
        }

        public Types Type { get; set; }
        public TeammateIncomingCall TeammateIncomingCall { get; set; }
    }
}
