// Stands in for the Lync client SDK (Microsoft.Lync.Model): the contact directory, filled by the host through AddContact.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Lync.Model
{
    public class ContactManager
    {
        private readonly Dictionary<string, Contact> _contacts = new Dictionary<string, Contact>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Host entry: puts a contact in the directory, replacing any with the same URI.
        /// </summary>
        public Contact AddContact(string uri, string displayName, string firstName, string lastName, ContactAvailability availability, params ContactEndpoint[] endpoints)
        {
            return _contacts[uri] = new Contact(uri, displayName, firstName, lastName, availability, endpoints);
        }

        public IAsyncResult BeginSearch(string searchKey, AsyncCallback callback, object state)
        {
            return LyncAsyncResult.Complete(callback, state, new SearchResults(_contacts.Values.Where(c => c.Matches(searchKey)).ToList()));
        }

        public SearchResults EndSearch(IAsyncResult result)
        {
            return (SearchResults)((LyncAsyncResult)result).Result;
        }

        public Contact GetContactByUri(string uri)
        {
            _contacts.TryGetValue(uri, out Contact contact);
            return contact;
        }
    }
}
