// Stands in for the phone backend: the pickup group, which is the user's team. It tells each call
// ringing at a teammate, and PickupCall takes the longest-ringing one over onto the chosen line.
using System;
using Interfaces;

namespace Welsarex.Satelite
{
    internal class FeatureCallsService : IFeatureCallsService
    {
        public event EventHandler<PickupGroupArgs> PickupGroupStatusChanged;

        public void PickupCall() => Proxy.TakeOver(null);

        /// <summary>
        /// Tells that the call rings in the group, or has left it (the program then clears its list,
        /// so Proxy tells the calls still ringing again).
        /// </summary>
        internal void Tell(Call call, bool ringing)
        {
            PickupGroupStatusChanged?.Invoke(this, new PickupGroupArgs { Status = ringing, CallerNumber = call.Remote, CalledNumber = call.Teammate });
        }
    }
}
