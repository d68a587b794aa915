// Stands in for the phone backend: one line, a SIP softphone or a CTI desk phone, with its number
// and its calls.
using System.Collections.Generic;
using Interfaces;

namespace Welsarex.Satelite
{
    internal class Line : ISatelite
    {
        public Line(string id, bool isCti, string number)
        {
            ID = id;
            IsCTI = isCti;
            Number = number ?? "";
        }

        public string ID { get; }
        public bool IsCTI { get; }
        public string Number { get; }
        public bool IsLoggedIn { get; set; }
        // A desk phone answers by going off-hook (Talk), and has no camera.
        public bool IsSupportsCallAccept => !IsCTI;
        public bool IsSupportsCallRedirect => true;
        public bool IsSupportsDTMF => true;
        public bool IsSupportsLiftHandset => IsCTI;
        public bool IsSupportsCallVideo => !IsCTI;
        public bool IsSupportsCallGroup => true;
        public bool IsSupportsCallConference => true;

        public AVAILABILITY Presence = AVAILABILITY.Offline;
        /// <summary>
        /// Id of the conference of all the line's calls; null when there is none.
        /// </summary>
        public string Conference;
        public readonly List<Call> Calls = new List<Call>();
        public readonly List<Call> Log = new List<Call>();

        public void CallRedirect(string callId, string number) => Proxy.BeginCallForward(this, callId, number);
    }
}
