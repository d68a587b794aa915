// Stands in for the Lync client SDK (Microsoft.Lync.Model): which information of a contact changed.
using System;
using System.Collections.Generic;

namespace Microsoft.Lync.Model
{
    public class ContactInformationChangedEventArgs : EventArgs
    {
        internal ContactInformationChangedEventArgs(ICollection<ContactInformationType> changed)
        {
            ChangedContactInformation = changed;
        }

        public ICollection<ContactInformationType> ChangedContactInformation { get; }
    }
}
