// Stands in for the Lync client SDK (Microsoft.Lync.Model): a person or phone number known to the client.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Lync.Model
{
    public class Contact
    {
        private readonly Dictionary<ContactInformationType, object> _information = new Dictionary<ContactInformationType, object>();

        /// <summary>
        /// A tel: URI gets the TelUri setting; the activity starts as the availability's name.
        /// </summary>
        internal Contact(string uri, string displayName, string firstName, string lastName, ContactAvailability availability, IEnumerable<ContactEndpoint> endpoints)
        {
            Uri = uri;
            _information[ContactInformationType.DisplayName] = displayName;
            _information[ContactInformationType.FirstName] = firstName;
            _information[ContactInformationType.LastName] = lastName;
            _information[ContactInformationType.Availability] = availability;
            _information[ContactInformationType.Activity] = availability.ToString();
            _information[ContactInformationType.ContactEndpoints] = endpoints.Cast<object>().ToList();
            if (uri.StartsWith("tel:", StringComparison.OrdinalIgnoreCase))
                Settings[ContactSetting.TelUri] = new ContactEndpoint(ContactEndpointType.OtherPhone, uri, displayName);
        }

        public event EventHandler<ContactInformationChangedEventArgs> ContactInformationChanged;

        public string Uri { get; }
        /// <summary>
        /// Decided here only by a sip: prefix on Uri; the Lync SDK reports whether the contact is
        /// enabled for unified communications.
        /// </summary>
        public UnifiedCommunicationType UnifiedCommunicationType => Uri.StartsWith("sip:", StringComparison.OrdinalIgnoreCase) ? UnifiedCommunicationType.Enabled : UnifiedCommunicationType.NotEnabled;
        public IDictionary<ContactSetting, object> Settings { get; } = new Dictionary<ContactSetting, object>();

        public object GetContactInformation(ContactInformationType type)
        {
            _information.TryGetValue(type, out object value);
            return value;
        }

        internal bool Matches(string text)
        {
            var names = new[] { ContactInformationType.DisplayName, ContactInformationType.FirstName, ContactInformationType.LastName }.Select(t => _information[t] as string);
            var numbers = ((List<object>)_information[ContactInformationType.ContactEndpoints]).Cast<ContactEndpoint>().Select(e => e.Uri);
            return names.Concat(numbers).Concat(new[] { Uri }).Any(s => s != null && s.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        internal void Update(IDictionary<ContactInformationType, object> changes)
        {
            var changed = changes.Keys.Where(t => !Equals(GetContactInformation(t), changes[t])).ToList();
            foreach (var type in changed)
                _information[type] = changes[type];
            if (changed.Count > 0)
                ContactInformationChanged?.Invoke(this, new ContactInformationChangedEventArgs(changed));
        }
    }
}
