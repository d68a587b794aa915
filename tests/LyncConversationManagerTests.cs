/*
 * Checks that GetSkypeCallRemoteUris lists only two-party audio conversations. It also checks that
 * HangupSkypeCall, given a URI without "sip:", ends that call, and that a conversation with no
 * AudioVideo modality is never listed.
 */
using System.Linq;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Extensibility;
using Welsarex.Lync;
using Xunit;

namespace Welsarex.Lync.CI.Manager.Tests
{
    [Collection("Lync")]
    public class LyncConversationManagerTests
    {
        [Fact]
        public void TwoPartyVoiceCallsAreListedUntilHungUp()
        {
            var automation = LyncClient.GetAutomation();
            automation.BeginStartConversation(AutomationModalities.Audio, new[] { "sip:jo@x" }, null, null, null);
            automation.BeginStartConversation(AutomationModalities.Audio, new[] { "sip:kim@x", "sip:lou@x" }, null, null, null);
            automation.BeginStartConversation(AutomationModalities.InstantMessage, new[] { "sip:max@x" }, null, null, null);

            // Taken before the hang-up. The two-remote conference and the IM-only conversation
            // must both be missing from it.
            var calls = LyncComManager.GetSkypeCallRemoteUris();
            LyncComManager.HangupSkypeCall("jo@x");

            Assert.Contains("sip:jo@x", calls);
            Assert.Empty(new[] { "sip:kim@x", "sip:lou@x", "sip:max@x" }.Intersect(calls));
            Assert.DoesNotContain("sip:jo@x", LyncComManager.GetSkypeCallRemoteUris());
        }

        [Fact]
        public void AConversationWithoutAudioVideoIsNoCall()
        {
            var client = LyncClient.GetClient(false);
            LyncClient.GetAutomation().BeginStartConversation(AutomationModalities.InstantMessage, new[] { "sip:ned@x" }, null, null, null);
            var conversation = client.ConversationManager.Conversations.Last();
            // A null AudioVideo entry must be handled without listing the conversation as a call.
            conversation.Modalities[ModalityTypes.AudioVideo] = null;
            // A separate manager on the same client, so this conversation is the only one it
            // manages.
            var manager = new LyncConversationManager(client);

            manager.ManageConversation(conversation);

            Assert.Empty(manager.GetSkypeCallRemoteUris());
        }
    }
}
