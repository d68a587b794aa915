using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Interfaces;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Device;
using Welsarex.DialPlan;
using Welsarex.Satelite;
using Xunit;

// The Lync client, the phone backend and the settings are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welsarex.Lync.CI.Manager.Tests
{
    static class Shared
    {
        public static ContactManager Directory => LyncClient.GetClient(false).ContactManager;

        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "lci-tests-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            return folder;
        }

        public static DialPlanRule Rule(DialPlanManager.Purpose purpose, string pattern, string replacement)
        {
            return new DialPlanRule { Purpose = purpose, Pattern = pattern, Replacement = replacement };
        }

        /// <summary>
        /// The dial plan CoreManager.Load would make, holding only these rules.
        /// </summary>
        public static void Rules(params DialPlanRule[] rules)
        {
            CoreManager.LyncSearchRule = new DialPlanManager(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "rules.xml"), false);
            CoreManager.LyncSearchRule.DialRules.AddRange(rules);
        }

        public static Contact Add(string uri, string first, string last, params ContactEndpoint[] endpoints)
        {
            return Directory.AddContact(uri, (first + " " + last).Trim(), first, last, ContactAvailability.Free, endpoints);
        }

        public static ContactEndpoint Tel(string number, string display = "")
        {
            return new ContactEndpoint(ContactEndpointType.WorkPhone, "tel:" + number, display);
        }

        public static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// Interfaces.Properties reads PlatformType from the appSettings: body runs in an AppDomain
        /// configured for the platform, finds "dir" (a new folder, which holds the device-management
        /// configuration "devicemanagement.json"), and leaves its findings in "result".
        /// </summary>
        public static string OnPlatform(PlatformType type, CrossAppDomainDelegate body)
        {
            var dir = NewFolder();
            var config = Path.Combine(dir, "app.config");
            File.WriteAllText(config, "<configuration><appSettings><add key=\"PlatformType\" value=\"" + type + "\" />"
                + "<add key=\"DeviceManagementConfig\" value=\"" + Path.Combine(dir, "devicemanagement.json") + "\" /></appSettings></configuration>");
            var domain = AppDomain.CreateDomain(type.ToString(), null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                domain.SetData("dir", dir);
                domain.DoCallBack(body);
                return (string)domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
                System.IO.Directory.Delete(dir, true);
            }
        }
    }

    /// <summary>
    /// LyncComManager started on the Lync stand-in: it attaches after 5 s and reports the audio
    /// device on its next pass.
    /// </summary>
    public class LyncFixture
    {
        public LyncFixture()
        {
            Shared.Rules();
            var client = LyncClient.GetClient(false);
            client.DeviceManager.ActiveAudioDevice = new Device("Headset");
            LyncComManager.Start();
            if (!Shared.WaitFor(() => Proxy.LyncActiveRecordingDevice() == "Headset", 15000))
                throw new TimeoutException("LyncComManager did not attach to the client.");
            // Custom calls keep the voice path off CheckCall, which reaches CallManager (WPF).
            client.ConversationManager.ConversationAdded += (s, e) => e.Conversation.Properties[(ConversationProperty)1074266133] = true;
        }
    }

    [CollectionDefinition("Lync")]
    public class LyncCollection : ICollectionFixture<LyncFixture>
    {
    }
}
