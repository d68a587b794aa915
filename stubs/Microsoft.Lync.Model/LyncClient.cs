// Stands in for the Lync client SDK (Microsoft.Lync.Model): the one running client, signed in as the current user. Its
// contacts and active devices come from the program's appSettings: "LyncContacts", "LyncAudioDevice", "LyncVideoDevice".
using System;
using System.Configuration;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Device;
using Microsoft.Lync.Model.Extensibility;

namespace Microsoft.Lync.Model
{
    public class LyncClient
    {
        private static readonly LyncClient _client = new LyncClient();
        private static readonly Automation _automation = new Automation();

        private LyncClient()
        {
            var user = Environment.UserName.ToLower();
            Self = new Self(ContactManager.AddContact("sip:" + user + "@" + Environment.UserDomainName.ToLower(), Environment.UserName, "", "", ContactAvailability.Free));
            ContactManager.Load(ConfigurationManager.AppSettings["LyncContacts"]);
            DeviceManager.ActiveAudioDevice = ActiveDevice(ConfigurationManager.AppSettings["LyncAudioDevice"]);
            DeviceManager.ActiveVideoDevice = ActiveDevice(ConfigurationManager.AppSettings["LyncVideoDevice"]);
        }

        private static Device.Device ActiveDevice(string name) => string.IsNullOrEmpty(name) ? null : new Device.Device(name);

        /// <summary>
        /// sideBySide is ignored here; in the Lync SDK it selects side-by-side client mode.
        /// </summary>
        public static LyncClient GetClient(bool sideBySide = false) => _client;

        public static Automation GetAutomation() => _automation;

        public Self Self { get; }
        public ContactManager ContactManager { get; } = new ContactManager();
        public ConversationManager ConversationManager { get; } = new ConversationManager();
        public DeviceManager DeviceManager { get; } = new DeviceManager();
        /// <summary>
        /// Always SignedIn in this stub, unlike the Lync client's changing sign-in state.
        /// </summary>
        public ClientState State { get; } = ClientState.SignedIn;
    }
}
