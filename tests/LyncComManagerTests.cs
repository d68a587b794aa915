/*
 * Exercises LyncComManager's static API against the Lync client model: contact search through
 * MSearchInterface with dial-plan rules, endpoint lookup, presence publishing and the rules for
 * when a requested call presence replaces the user's own, do-not-disturb reporting with ringer
 * muting, device changes reaching the phone backend, and opening an instant message.
 */
using System.Collections.Generic;
using System.Linq;
using IsPhone.Phone;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Device;
using Welsarex.Multimedia;
using Welsarex.Satelite;
using Xunit;
using Purpose = Welsarex.DialPlan.DialPlanManager.Purpose;
using static Microsoft.Lync.Model.ContactAvailability;
using static Welsarex.Lync.CI.Manager.Tests.Shared;

namespace Welsarex.Lync.CI.Manager.Tests
{
    /// <summary>
    /// Classes in the same xUnit collection never run in parallel, which matters because they all
    /// share the static client and LyncComManager state.
    /// </summary>
    [Collection("Lync")]
    public class LyncComManagerTests
    {
        /// <summary>
        /// Read on every use, so each test sees the client's current Self.
        /// </summary>
        private static Self Self => LyncClient.GetClient(false).Self;

        private static List<(bool, string, string, string)> Search(string number, string searchId)
        {
            var found = new List<(bool, string, string, string)>();
            // Results are collected only while the handler is attached around the call, so a
            // search must report before SearchContact returns.
            MSearchInterface.ContactFoundHandler handler = (isFound, uri, name, id) => found.Add((isFound, uri, name, id));
            MSearchInterface.OnContactFound += handler;
            MSearchInterface.SearchContact(number, searchId);
            MSearchInterface.OnContactFound -= handler;
            return found;
        }

        [Fact]
        public void SearchReportsTheContactWithItsSearchId()
        {
            // The search rule turns the dialled "0145" into "+33145", which matches the stored
            // number; the call rule maps the other way.
            Rules(Rule(Purpose.Search, "^0", "+33"), Rule(Purpose.Call, @"^\+33", "0"));
            Add("sip:ann@x", "Ann", "Lee", Tel("+33145"));

            // The reported name joins first and last name with a space, and the search id is
            // passed back unchanged.
            Assert.Equal(new[] { (true, "sip:ann@x", "Ann Lee", "id-1") }, Search("0145", "id-1"));
        }

        [Theory]
        [InlineData("Office", "Office ")]
        [InlineData("", "tel:+49302 ")]
        public void SearchNamesAContactWithoutNamesByItsFirstEndpoint(string endpointName, string name)
        {
            Rules();
            // With empty display, first and last names, search has to fall back to the contact's
            // first endpoint.
            Directory.AddContact("sip:49302@x", "", "", "", Free, Tel("+49302", endpointName), Tel("+49303", "Mobile"));

            // The fallback name is the first endpoint's name plus a space; when that name is
            // empty, its "tel:" URI plus a space is used instead.
            Assert.Equal(name, Search("+49302", "n").Single().Item3);
        }

        [Fact]
        public void SearchReportsNothingWithoutAHitOrForTheUserHimself()
        {
            Rules();
            Assert.Empty(Search("no-such-contact", "a"));
            // A search for the user's own URI reports nothing.
            Assert.Empty(Search(Self.Contact.Uri, "b"));
        }

        [Fact]
        public void EndpointsKeepOnlyCallableOnesWithoutTel()
        {
            // Only the work phone and the mobile phone survive. The email, Outlook and Invalid
            // endpoints are dropped even though they carry tel URIs, and the "tel:" prefix is
            // stripped from the numbers that remain.
            Directory.AddContact("sip:hal@x", "Hal Oz", "Hal", "Oz", Free, new ContactEndpoint(ContactEndpointType.Email, "tel:+1", ""),
                Tel("+3312"), new ContactEndpoint(ContactEndpointType.MobilePhone, "tel:+3366", ""),
                new ContactEndpoint(ContactEndpointType.Outlook, "tel:+2", ""), new ContactEndpoint(ContactEndpointType.Invalid, "tel:+3", ""));

            // The type name is matched ignoring case. An unknown contact, or a type that is
            // filtered out, gives an empty string.
            Assert.Equal("+3366", LyncComManager.GetContactEndPoint("sip:hal@x", "MOBILEPHONE"));
            Assert.Equal("", LyncComManager.GetContactEndPoint("sip:hal@x", "email"));
            Assert.Equal("", LyncComManager.GetContactEndPoint("sip:nobody@x", "WorkPhone"));
            var contact = LyncComManager.GetContactEndPoints("sip:hal@x");
            Assert.Equal(("sip:hal@x", "Hal Oz"), (contact.ContactID, contact.ContactLabel));
            Assert.Equal(new[] { "WorkPhone +3312", "MobilePhone +3366" }, contact.ContactEndpointList.Select(e => e.Label + " " + e.Number));
            Assert.Empty(LyncComManager.GetContactEndPoints("sip:nobody@x").ContactEndpointList);
        }

        private static void Publish(ContactAvailability availability, string activity = null)
        {
            var info = new List<KeyValuePair<PublishableContactInformationType, object>>
            {
                new KeyValuePair<PublishableContactInformationType, object>(PublishableContactInformationType.Availability, availability)
            };
            if (activity != null)
                info.Add(new KeyValuePair<PublishableContactInformationType, object>(PublishableContactInformationType.ActivityId, activity));
            // Publishing starts asynchronously with no callback, and the assertions read
            // availability straight afterwards with no wait.
            Self.BeginPublishContactInformation(info, null, null);
        }

        /// <summary>The user chooses a presence in Lync.</summary>
        private static void UserSets(ContactAvailability availability)
        {
            InACall(Offline);
            Publish(availability);
        }

        /// <summary>Lync shows a presence with the call activity, which is no choice of the user.</summary>
        private static void InACall(ContactAvailability availability)
        {
            Publish(availability, "on-the-phone");
        }

        private static object Availability => Self.Contact.GetContactInformation(ContactInformationType.Availability);

        [Fact]
        public void CallPresenceComesAndGoes()
        {
            UserSets(Free);
            // A call presence of Busy replaces the user's Free, and requesting Free restores it.
            LyncComManager.SetPresence(Busy);
            Assert.Equal(Busy, Availability);
            LyncComManager.SetPresence(Free);
            Assert.Equal(Free, Availability);
        }

        [Theory]
        [InlineData(Free, DoNotDisturb, Busy, false, DoNotDisturb)]
        [InlineData(Free, Away, Free, false, Away)]
        [InlineData(Away, Away, Busy, false, Away)]
        [InlineData(Away, DoNotDisturb, Free, true, Free)]
        public void SetPresenceRules(ContactAvailability userChoice, ContactAvailability now, ContactAvailability requested, bool isExplicit, ContactAvailability expected)
        {
            // In the rows, a request that is not explicit never replaces DoNotDisturb or Away, so
            // Busy or Free leave them shown. Only the explicit Free in the last row overrides
            // DoNotDisturb.
            UserSets(userChoice);
            InACall(now);

            LyncComManager.SetPresence(requested, isExplicit);

            Assert.Equal(expected, Availability);
        }

        [Fact]
        public void DoNotDisturbTheUserSetsMutesTheRingerAndIsReported()
        {
            var reported = new List<ContactAvailability>();
            LyncComManager.ContactAvailabilityChangedHandler handler = a => reported.Add(a);
            LyncComManager.OnContactPresenceChanged += handler;

            UserSets(DoNotDisturb);
            // DoNotDisturb chosen by the user mutes the ringer, and DoNotDisturb() stays true
            // while a call presence of Busy is shown.
            Assert.True(LyncComManager.DoNotDisturb());
            Assert.True(AmsipSound.IsMuteRinger);
            InACall(Busy);
            Assert.True(LyncComManager.DoNotDisturb());
            UserSets(Away);
            LyncComManager.OnContactPresenceChanged -= handler;

            Assert.False(LyncComManager.DoNotDisturb());
            Assert.False(AmsipSound.IsMuteRinger);
            // Only the user's choices are reported; the in-call Busy and the Offline call presence
            // that UserSets publishes first are not.
            Assert.Equal(new List<ContactAvailability> { DoNotDisturb, Away }, reported);
        }

        [Fact]
        public void DeviceChangesReachThePhoneBackend()
        {
            var devices = LyncClient.GetClient(false).DeviceManager;
            // A null audio device comes through as an empty recording device name.
            devices.ActiveAudioDevice = null;
            devices.ActiveVideoDevice = new Device("Camera");

            // The change reaches the backend proxy only after some delay, hence the wait rather
            // than a direct assert.
            Assert.True(WaitFor(() => Proxy.LyncActiveRecordingDevice() == "" && Proxy.LyncActiveVideoDevice() == "Camera"));
        }

        [Fact]
        public void CreateCommunicationOpensAnImWithTheContact()
        {
            Add("sip:ivy@x", "Ivy", "Ng");

            LyncComManager.BeginCreateCommunication("sip:ivy@x");

            // The new conversation is taken as the last one in the list, and the contact as its
            // last participant.
            var conversation = LyncClient.GetClient(false).ConversationManager.Conversations.Last();
            Assert.Equal("sip:ivy@x", conversation.Participants.Last().Contact.Uri);
            // The IM modality is still Connecting, so BeginCreateCommunication returns without
            // waiting for the connection.
            Assert.Equal(ModalityState.Connecting, conversation.Modalities[ModalityTypes.InstantMessage].State);
        }
    }
}
