// Stands in for the phone backend: the team of colleagues whose calls the user sees.
using System;

namespace Welsarex.Satelite
{
    public interface ITeamServices
    {
        event EventHandler<EventArgs> TeamUpdated;
    }
}
