/*
 * Open picks the conversation's only remote participant, and the constructor turns that contact's
 * endpoints into item contexts sorted by OrderIndex and bound to itemsList. Call and conversation
 * changes make every item recompute its call id, and termination closes the window; both are
 * handed to Utils.Queue with this window. Window_Closed removes the three handlers the constructor
 * added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using Welsarex.DialPlan;
using Welsarex.ThemeSupport;
using Welsarex.Lync.CI.Manager.Windows.Controls;

namespace Welsarex.Lync.CI.Manager.Windows
{
    /// <summary>
    /// Quick-call sidebar of a Lync conversation: one button per endpoint of its remote participant,
    /// which calls that endpoint or hangs up its call. It closes when the conversation ends.
    /// </summary>
    public partial class QuickCallSidebar : BaseWindow
    {
        /// <summary>
        /// Only these phone types, together with the Lync endpoint, become items; any other
        /// endpoint type is skipped.
        /// </summary>
        private static readonly ContactEndpointType[] phoneTypes = { ContactEndpointType.WorkPhone, ContactEndpointType.MobilePhone, ContactEndpointType.HomePhone, ContactEndpointType.OtherPhone };

        private Conversation _conversation;
        private List<ucQcsItem.ItemContext> _items;

        private QuickCallSidebar(Conversation conversation, Contact contact)
        {
            InitializeComponent();
            _conversation = conversation;
            Title = contact.GetContactInformation(ContactInformationType.DisplayName) as string;
            // ToList runs the lazy Items iterator once, so the handlers update the same
            // ItemContext objects the list shows; enumerating again would build new ones.
            _items = Items(contact).OrderBy(i => i.OrderIndex).ToList();
            itemsList.ItemsSource = _items;

            CallManager.CallsStateChanged += Calls_Changed;
            LyncConversationManager.ConversationsChanged += Calls_Changed;
            _conversation.StateChanged += Conversation_StateChanged;
        }

        /// <summary>
        /// Opens the sidebar on the UI thread when the conversation has exactly one remote participant.
        /// </summary>
        public static void Open(Conversation conversation)
        {
            string self = LyncClient.GetClient(false).Self.Contact.Uri;
            // Example: self plus one colleague gives one remote contact and a sidebar; a
            // conversation with two others, or with only self, opens nothing.
            List<Contact> remote = conversation.Participants.Select(p => p.Contact).Where(c => c.Uri != self).ToList();
            if (remote.Count == 1)
            {
                Welsarex.Lync.CI.Manager.Utils.AppQueue(() => new QuickCallSidebar(conversation, remote[0]).Show());
            }
        }

        /// <summary>
        /// The Lync endpoint is called by its URI without "sip:", the phones by their normalized number.
        /// </summary>
        private static IEnumerable<ucQcsItem.ItemContext> Items(Contact contact)
        {
            List<object> endpoints = contact.GetContactInformation(ContactInformationType.ContactEndpoints) as List<object> ?? new List<object>();
            foreach (ContactEndpoint endpoint in endpoints)
            {
                if (endpoint.Type == ContactEndpointType.Lync)
                {
                    string uri = endpoint.Uri.Replace("sip:", "");
                    yield return new ucQcsItem.ItemContext(endpoint.Type, uri, uri);
                }
                else if (phoneTypes.Contains(endpoint.Type))
                {
                    // Example: tel:+123 is stripped to +123 and then normalized by the search
                    // rule, while the label stays the endpoint's display name.
                    string number = CoreManager.LyncSearchRule.ConvertRules(endpoint.Uri.Replace("tel:", ""), DialPlanManager.Purpose.NORMALIZATION);
                    yield return new ucQcsItem.ItemContext(endpoint.Type, number, endpoint.DisplayName);
                }
            }
        }

        private void Calls_Changed(object sender, EventArgs e)
        {
            // Both events share this handler; neither sender nor arguments matter, since every
            // item re-checks its own call id.
            Utils.Queue(this, () => _items.ForEach(i => i.UpdateCallId()));
        }

        private void Conversation_StateChanged(object sender, ConversationStateChangedEventArgs e)
        {
            if (e.NewState == ConversationState.Terminated)
            {
                Utils.Queue(this, Close);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Without these removals the static events would keep referencing the closed window
            // and keep updating its items.
            CallManager.CallsStateChanged -= Calls_Changed;
            LyncConversationManager.ConversationsChanged -= Calls_Changed;
            _conversation.StateChanged -= Conversation_StateChanged;
        }
    }
}
