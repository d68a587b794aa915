// Stands in for the phone backend: the user's team, the numbers of the program's appSettings key
// "TeamNumbers" (comma-separated); a call to one of them rings at that teammate. The team does not
// change while the program runs, so TeamUpdated is never raised.
using System;
using System.Collections.Generic;

namespace Welsarex.Satelite
{
    internal class TeamServices : ITeamServices
    {
#pragma warning disable CS0067
        public event EventHandler<EventArgs> TeamUpdated;
#pragma warning restore CS0067

        public List<string> Numbers = new List<string>();
    }
}
