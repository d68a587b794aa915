/*
 * Tests how SettingsProperty loads from a temporary settings folder. It covers settings.xml with
 * escaped text and booleans, the dial plan from LyncSearchRules.xml, and two provisioning sources,
 * an XML file and a JSON device-management file, that set values, read-only flags and search
 * rules. The provisioning loaders run under Shared.OnPlatform, read the folder from AppDomain data
 * "dir", and store their outcome as a string under "result", which the assertions compare.
 */
using System;
using System.IO;
using Interfaces;
using Welsarex.DialPlan;
using Welsarex.Settings;
using Xunit;

namespace Welsarex.Lync.CI.Manager.Tests
{
    public class SettingsPropertyTests : IDisposable
    {
        /// <summary>
        /// One UIConfAccessCode rule that turns a leading 0 into +33; both the file test and the
        /// provisioning XML use it.
        /// </summary>
        private const string DialPlan = "<ArrayOfDialPlanRule><DialPlanRule><Purpose>UIConfAccessCode</Purpose><Pattern>^0</Pattern><Replacement>+33</Replacement></DialPlanRule></ArrayOfDialPlanRule>";
        private const string Broadsoft = "<isphone_config><phone_settings>"
            + "<windowsstartup>false</windowsstartup>"
            + "<showkeypad isreadonly=\"false\">true</showkeypad>"
            + "<disablemessagecenter isreadonly=\"maybe\">yes</disablemessagecenter>"
            + DialPlan + "</phone_settings></isphone_config>";
        /// <summary>
        /// JSON with single quotes. IsReadOnlySearchRules makes the dial plan read-only, and
        /// ShowQuickAccess gets no read-only flag.
        /// </summary>
        private const string Breeze = "{'ShowKeypad':true,'IsReadOnlyShowKeypad':true,'ShowQuickAccess':true,'IsReadOnlySearchRules':true,"
            + "'SearchRules':[{'Purpose':'UIConfAccessCode','Pattern':'^0','Replacement':'+33'}]}";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, set up in
        /// the constructor and deleted in Dispose.
        /// </summary>
        private readonly string _folder = Shared.NewFolder();

        public SettingsPropertyTests()
        {
            XmlHelper.SettingsFolderPath = _folder;
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void SettingsFileIsLoaded()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "General"));
            // The entities must decode to "<2> & 3", and "True" and "False" must parse as
            // booleans.
            File.WriteAllText(Path.Combine(_folder, "General", "settings.xml"),
                "<settings><ConfBridgeNumber>+33 1 &lt;2&gt; &amp; 3</ConfBridgeNumber><ShowKeypad>True</ShowKeypad><CallWinClose>False</CallWinClose></settings>");
            // CallWinClose starts true, so reading False proves the file value was applied.
            var loaded = new SettingsProperty { CallWinClose = true };
            bool? cancelled = null;
            loaded.OnLoaded += (s, isCancel) => cancelled = isCancel;

            loaded.Load(false);

            // False here means the load was not cancelled.
            Assert.Equal(false, cancelled);
            Assert.Equal(("+33 1 <2> & 3", true, false), (loaded.ConfBridgeNumber, loaded.ShowKeypad, loaded.CallWinClose));
        }

        [Fact]
        public void DialPlanIsReadFromItsFile()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "General"));
            File.WriteAllText(Path.Combine(_folder, "General", "LyncSearchRules.xml"), DialPlan);
            // The folder is built from SubGroupName, so the test expects it to be "General", where
            // the file was written.
            CoreManager.LyncSearchRule = new DialPlanManager(Path.Combine(Path.Combine(XmlHelper.SettingsFolderPath, new SettingsProperty().SubGroupName), "LyncSearchRules.xml"), false);

            // "0123" loses its leading 0 and gains "+33", giving "+33123".
            Assert.Equal("+33123", new SkypeServices().GetSkypeNumber("0123"));
        }

        [Fact]
        public void BroadsoftProvisioningFileSetsValuesReadOnlyFlagsAndDialPlan()
        {
            // The expected string traces the file. isreadonly="false" clears the keypad's earlier
            // read-only true. "yes" reads as false for the message centre, while "maybe" leaves it
            // read-only. windowsstartup with no attribute ends read-only.
            Assert.Equal("keypad True read-only False, message centre False read-only True, startup read-only True, +33123, loaded",
                Shared.OnPlatform(PlatformType.Broadsoft, LoadBroadsoft));
        }

        private static void LoadBroadsoft()
        {
            var settings = Start();
            File.WriteAllText(Path.Combine(XmlHelper.SettingsFolderPath, "provisioning.xml"), Broadsoft);
            // Both are set true before loading, so the false results must come from the file.
            settings.IsReadOnlyShowKeypad = settings.DisableMessageCenter = true;
            var loaded = "";
            settings.OnLoaded += (s, isCancel) => loaded = ", loaded";
            // Provisioning is checked before Load, the same order the summary on Start describes.
            settings.CheckFileProvisioning();

            settings.Load(false);

            AppDomain.CurrentDomain.SetData("result", string.Format("keypad {0} read-only {1}, message centre {2} read-only {3}, startup read-only {4}, {5}{6}",
                settings.ShowKeypad, settings.IsReadOnlyShowKeypad, settings.DisableMessageCenter, settings.IsReadOnlyDisableMessageCenter,
                settings.IsReadOnlyWindowsStartup, new SkypeServices().GetSkypeNumber("0123"), loaded));
        }

        [Fact]
        public void BreezeDeviceManagementConfigSetsValuesReadOnlyFlagsAndDialPlan()
        {
            // The keypad is shown and read-only, quick access is shown but not read-only, and the
            // rule gives "+33123" with a read-only dial plan. Load raises one silent OnChanged ("
            // saved") before OnLoaded.
            Assert.Equal("keypad True/True, quick access True/False, +33123 read-only True, saved loaded",
                Shared.OnPlatform(PlatformType.AvayaBreeze, LoadBreeze));
        }

        private static void LoadBreeze()
        {
            var settings = Start();
            File.WriteAllText(Path.Combine(XmlHelper.SettingsFolderPath, "devicemanagement.json"), Breeze);
            var events = "";
            settings.OnChanged += (s, silent) => events += silent ? " saved" : " changed";
            settings.OnLoaded += (s, isCancel) => events += " loaded";
            // As CoreManager.Load hands the device-management configuration over.
            if (Provisioning.ProvisioningConfigXml.Length > 0)
                XmlHelper.SettingsXml = Provisioning.ProvisioningConfigXml;

            settings.Load(false);

            AppDomain.CurrentDomain.SetData("result", string.Format("keypad {0}/{1}, quick access {2}/{3}, {4} read-only {5},{6}", settings.ShowKeypad,
                settings.IsReadOnlyShowKeypad, settings.ShowQuickAccess, settings.IsReadOnlyShowQuickAccess, new SkypeServices().GetSkypeNumber("0123"),
                CoreManager.LyncSearchRule.IsReadOnly, events));
        }

        /// <summary>
        /// What CoreManager.Load sets up before it loads the settings.
        /// </summary>
        private static SettingsProperty Start()
        {
            // The folder comes from AppDomain data rather than the test instance, because these
            // loaders run under OnPlatform.
            XmlHelper.SettingsFolderPath = (string)AppDomain.CurrentDomain.GetData("dir");
            CoreManager.LyncSearchRule = new DialPlanManager(Path.Combine(XmlHelper.SettingsFolderPath, "General", "LyncSearchRules.xml"), false);
            // The shared Instance is returned, so provisioning and loading act on the singleton.
            return SettingsProperty.Instance;
        }
    }
}
