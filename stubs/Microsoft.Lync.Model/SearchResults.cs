// Stands in for the Lync client SDK (Microsoft.Lync.Model): the contacts a search found.
using System.Collections.Generic;

namespace Microsoft.Lync.Model
{
    public class SearchResults
    {
        internal SearchResults(IList<Contact> contacts)
        {
            Contacts = contacts;
        }

        public IList<Contact> Contacts { get; }
    }
}
