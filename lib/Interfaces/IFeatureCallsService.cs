/*
 * Raises pickup group status changes and offers PickupCall, which takes no arguments.
 */
using System;

namespace Interfaces
{
    public interface IFeatureCallsService
    {
        event EventHandler<PickupGroupArgs> PickupGroupStatusChanged;

        void PickupCall();
    }
}
