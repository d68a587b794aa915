// Stands in for the phone backend: one call of a line, as the line knows it.
using System;
using Interfaces;

namespace Welsarex.Satelite
{
    internal class Call
    {
        public string Id;
        public string Remote;
        public string RemoteName;
        public DIRECTION Direction;
        public CallSession.CallState State;
        public DateTime Start = DateTime.Now;
        public bool Answered;
        public bool Muted;
        public bool Video;
        public string Dtmf = "";
    }
}
