// Stands in for the phone backend: the user's team, empty here, so it never changes.
using System;

namespace Welsarex.Satelite
{
    internal class TeamServices : ITeamServices
    {
#pragma warning disable CS0067
        public event EventHandler<EventArgs> TeamUpdated;
    }
}
