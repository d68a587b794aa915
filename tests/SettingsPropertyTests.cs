using System;
using System.IO;
using Interfaces;
using Newtonsoft.Json.Linq;
using Welsarex.DialPlan;
using Welsarex.Settings;
using Xunit;

namespace Welsarex.Lync.CI.Manager.Tests
{
    public class SettingsPropertyTests : IDisposable
    {
        private const string Broadsoft = "<isphone_config><phone_settings>"
            + "<windowsstartup>false</windowsstartup>"
            + "<showkeypad isreadonly=\"false\">true</showkeypad>"
            + "<disablemessagecenter isreadonly=\"maybe\">yes</disablemessagecenter>"
            + "<ArrayOfDialPlanRule><DialPlanRule><Purpose>UIConfAccessCode</Purpose><Pattern>^0</Pattern><Replacement>+33</Replacement></DialPlanRule></ArrayOfDialPlanRule>"
            + "</phone_settings></isphone_config>";
        private const string Breeze = "{'ShowKeypad':true,'IsReadOnlyShowKeypad':true,'ShowQuickAccess':true,'IsReadOnlySearchRules':true,"
            + "'SearchRules':[{'Purpose':'UIConfAccessCode','Pattern':'^0','Replacement':'+33'}]}";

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
        public void SavedSettingsAreLoadedBack()
        {
            var saved = new SettingsProperty { ConfBridgeNumber = "+33 1 <2> & 3", ShowKeypad = true, CallWinClose = false };
            bool? silent = null, cancelled = null;
            saved.OnChanged += (s, isCancel) => silent = isCancel;
            saved.Save(false);
            var loaded = new SettingsProperty();
            loaded.OnLoaded += (s, isCancel) => cancelled = isCancel;

            loaded.Load(false);

            Assert.Equal(false, silent);
            Assert.Equal(false, cancelled);
            Assert.Equal(("+33 1 <2> & 3", true, false), (loaded.ConfBridgeNumber, loaded.ShowKeypad, loaded.CallWinClose));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void BroadsoftProvisioningSetsValuesReadOnlyFlagsAndDialPlan(bool fromFile)
        {
            Assert.Equal("keypad True read-only False, message centre False read-only True, startup read-only True, +33123, loaded",
                Shared.OnPlatform(PlatformType.Broadsoft, LoadBroadsoft, fromFile));
        }

        private static void LoadBroadsoft()
        {
            var settings = Start();
            if ((bool)AppDomain.CurrentDomain.GetData("option"))
                File.WriteAllText(Path.Combine(XmlHelper.SettingsFolderPath, "provisioning.xml"), Broadsoft);
            else
                XmlHelper.SettingsXml = Broadsoft;
            settings.IsReadOnlyShowKeypad = settings.DisableMessageCenter = true;
            var loaded = "";
            settings.OnLoaded += (s, isCancel) => loaded = ", loaded";
            settings.CheckFileProvisioning();

            settings.Load(false);

            AppDomain.CurrentDomain.SetData("result", string.Format("keypad {0} read-only {1}, message centre {2} read-only {3}, startup read-only {4}, {5}{6}",
                settings.ShowKeypad, settings.IsReadOnlyShowKeypad, settings.DisableMessageCenter, settings.IsReadOnlyDisableMessageCenter,
                settings.IsReadOnlyWindowsStartup, new SkypeServices().GetSkypeNumber("0123"), loaded));
        }

        [Fact]
        public void BreezeJsonIsLoadedAndSaved()
        {
            Assert.Equal(string.Join("\n",
                "first: True/True True/False +33123 True saved loaded",
                "later: False True",
                "read-write: False False False",
                "saved: True True/False 1 True",
                "old: False/True True",
                "forced: False/True True/True True",
                "loaded back: True True"),
                Shared.OnPlatform(PlatformType.AvayaBreeze, LoadAndSaveBreeze));
        }

        private static void LoadAndSaveBreeze()
        {
            var settings = Start();
            var numbers = new SkypeServices();
            var rules = CoreManager.LyncSearchRule;
            var events = "";
            settings.OnChanged += (s, silent) => events += silent ? " saved" : " changed";
            settings.OnLoaded += (s, isCancel) => events += " loaded";
            // No settings file yet: every provisioned value is taken, then saved silently.
            XmlHelper.SettingsXml = Breeze;
            settings.Load(false);
            var result = string.Format("first: {0}/{1} {2}/{3} {4} {5}{6}\n", settings.ShowKeypad, settings.IsReadOnlyShowKeypad,
                settings.ShowQuickAccess, settings.IsReadOnlyShowQuickAccess, numbers.GetSkypeNumber("0123"), rules.IsReadOnly, events);

            // Later loads keep the user's value unless it is read-only; forceReadWrite makes nothing read-only.
            settings.ShowKeypad = settings.ShowQuickAccess = false;
            settings.LoadJson(false, Breeze, false);
            result += string.Format("later: {0} {1}\n", settings.ShowQuickAccess, settings.ShowKeypad);
            settings.ShowKeypad = false;
            settings.LoadJson(false, Breeze, true);
            result += string.Format("read-write: {0} {1} {2}\n", settings.IsReadOnlyShowKeypad, settings.ShowKeypad, rules.IsReadOnly);

            // The read-only flags written come from the settings, else from the old content, else are all set.
            var file = Path.Combine(XmlHelper.SettingsFolderPath, "breeze.json");
            settings.ShowKeypad = settings.IsReadOnlyShowQuickAccess = true;
            settings.SaveJson(file, false, null);
            var json = JObject.Parse(File.ReadAllText(file));
            result += string.Format("saved: {0} {1}/{2} {3} {4}\n", json["ShowKeypad"], json["IsReadOnlyShowQuickAccess"],
                json["IsReadOnlyShowKeypad"], ((JArray)json["SearchRules"]).Count, json["SearchRules"][0]["Purpose"].ToString() == "UIConfAccessCode");
            settings.SaveJson(file, false, "{'IsReadOnlyShowKeypad':true,'IsReadOnlySearchRules':true}");
            json = JObject.Parse(File.ReadAllText(file));
            result += string.Format("old: {0}/{1} {2}\n", json["IsReadOnlyShowQuickAccess"], json["IsReadOnlyShowKeypad"], json["IsReadOnlySearchRules"]);
            settings.SaveJson(file, true, null);
            json = JObject.Parse(File.ReadAllText(file));
            result += string.Format("forced: {0}/{1} {2}/{3} {4}\n", json["ShowQuickAccess"], json["IsReadOnlyShowQuickAccess"],
                json["ShowKeypad"], json["IsReadOnlyShowKeypad"], json["IsReadOnlySearchRules"]);

            settings.ShowKeypad = false;
            settings.LoadJson(false, File.ReadAllText(file), false);
            result += string.Format("loaded back: {0} {1}", settings.ShowKeypad, settings.IsReadOnlyShowQuickAccess);
            AppDomain.CurrentDomain.SetData("result", result);
        }

        /// <summary>
        /// What CoreManager.Load sets up before it loads the settings.
        /// </summary>
        private static SettingsProperty Start()
        {
            XmlHelper.SettingsFolderPath = (string)AppDomain.CurrentDomain.GetData("dir");
            CoreManager.LyncSearchRule = new DialPlanManager(Path.Combine(XmlHelper.SettingsFolderPath, "General", "LyncSearchRules.xml"), false);
            return SettingsProperty.Instance;
        }
    }
}
