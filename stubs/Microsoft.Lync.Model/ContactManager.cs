// Stands in for the Lync client SDK (Microsoft.Lync.Model): the contact directory, filled from the program's appSettings
// (key "LyncContacts") when the client starts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Lync.Model
{
    public class ContactManager
    {
        private readonly Dictionary<string, Contact> _contacts = new Dictionary<string, Contact>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Puts a contact in the directory, replacing any with the same URI.
        /// </summary>
        public Contact AddContact(string uri, string displayName, string firstName, string lastName, ContactAvailability availability, params ContactEndpoint[] endpoints)
        {
            return _contacts[uri] = new Contact(uri, displayName, firstName, lastName, availability, endpoints);
        }

        /// <summary>
        /// Contacts separated by ';', fields by '|': URI, display name, work, home and mobile numbers
        /// (empty fields allowed). Each gets its SIP endpoint and one endpoint per number.
        /// </summary>
        internal void Load(string contacts)
        {
            var phones = new[] { ContactEndpointType.WorkPhone, ContactEndpointType.HomePhone, ContactEndpointType.MobilePhone };
            foreach (string contact in (contacts ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = (contact + "||||").Split('|').Select(f => f.Trim()).ToArray();
                var endpoints = new List<ContactEndpoint> { new ContactEndpoint(ContactEndpointType.Lync, fields[0], fields[1]) };
                for (int i = 0; i < phones.Length; i++)
                {
                    if (fields[i + 2] != "")
                        endpoints.Add(new ContactEndpoint(phones[i], "tel:" + fields[i + 2], fields[i + 2]));
                }
                string[] names = (fields[1] + " ").Split(new[] { ' ' }, 2);
                AddContact(fields[0], fields[1], names[0], names[1].Trim(), ContactAvailability.Free, endpoints.ToArray());
            }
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
