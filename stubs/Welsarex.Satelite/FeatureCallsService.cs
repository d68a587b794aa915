// Stands in for the phone backend: the pickup group, here the user's own lines; it tells which call
// rings in it and picks that call up.
using System;
using Interfaces;

namespace Welsarex.Satelite
{
    internal class FeatureCallsService : IFeatureCallsService
    {
        private string _callId;

        public event EventHandler<PickupGroupArgs> PickupGroupStatusChanged;

        public void PickupCall()
        {
            if (_callId != null)
                Proxy.BeginCallTalkInAllSatelites(_callId);
        }

        internal void Ringing(Line line, Call call)
        {
            if (call?.Id == _callId)
                return;
            _callId = call?.Id;
            PickupGroupStatusChanged?.Invoke(this, new PickupGroupArgs { Status = call != null, CallerNumber = call?.Remote, CalledNumber = line.ID });
        }
    }
}
