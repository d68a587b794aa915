// Stands in for the Lync client SDK (Microsoft.Lync.Model): the signed-in user, who publishes his own presence.
using System;
using System.Collections.Generic;

namespace Microsoft.Lync.Model
{
    public class Self
    {
        internal Self(Contact contact)
        {
            Contact = contact;
        }

        public Contact Contact { get; }

        /// <summary>
        /// Availability without an ActivityId also sets the activity to the availability's name.
        /// </summary>
        public IAsyncResult BeginPublishContactInformation(IEnumerable<KeyValuePair<PublishableContactInformationType, object>> info, AsyncCallback callback, object state)
        {
            var changes = new Dictionary<ContactInformationType, object>();
            foreach (var item in info)
            {
                if (item.Key == PublishableContactInformationType.Availability)
                    changes[ContactInformationType.Availability] = (ContactAvailability)Convert.ToInt32(item.Value);
                else
                    changes[ContactInformationType.Activity] = item.Value;
            }
            if (changes.ContainsKey(ContactInformationType.Availability) && !changes.ContainsKey(ContactInformationType.Activity))
                changes[ContactInformationType.Activity] = changes[ContactInformationType.Availability].ToString();
            Contact.Update(changes);
            return LyncAsyncResult.Complete(callback, state, null);
        }

        public void EndPublishContactInformation(IAsyncResult result)
        {
        }
    }
}
