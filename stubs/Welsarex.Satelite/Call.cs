// Stands in for the phone backend: one call as the PBX knows it, on a line here or, with no line,
// ringing at a teammate.
using System;
using Interfaces;

namespace Welsarex.Satelite
{
    internal class Call
    {
        public string Id;
        public Line Line;
        public string Remote;
        public string RemoteName;
        public DIRECTION Direction;
        public CallSession.CallState State;
        public DateTime Start = DateTime.Now;
        public bool Answered;
        public bool Muted;
        public bool Video;
        public string Dtmf = "";
        /// <summary>
        /// The far end when it is a call here too (the other line's call or a teammate's); null
        /// for a party outside.
        /// </summary>
        public Call Peer;
        /// <summary>
        /// Both ends talk (not ringing); Held: this end holds the call.
        /// </summary>
        public bool Up;
        public bool Held;
        /// <summary>
        /// Forwarded, redirected or transferred: neither missed nor left in the voicemail box.
        /// </summary>
        public bool HandedOver;
        /// <summary>
        /// The number of the teammate at whom the call rings; null on a line here.
        /// </summary>
        public string Teammate;
    }
}
