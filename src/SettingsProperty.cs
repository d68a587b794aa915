/*
 * Keeps the General settings in one shared, lazily created instance whose properties raise
 * PropertyChanged when set. When the XmlHelper base raises OnPreLoaded without cancelling, loadXml
 * applies provisioning data, either by reading fixed XPath nodes from XML or by copying fields
 * from a JSON document, and then calls Loaded(false). SaveJson writes a subset of these settings
 * and the dial rules back into that JSON form. WindowsStartup has no field of its own and is read
 * from and written to the current user's Run registry key, and SelectedLanguage likewise lives in
 * LangManager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.XPath;
using Welsarex.DataStructures;
using Welsarex.Language;
using Welsarex.Log;
using Welsarex.Properties;
using Welsarex.Settings;
using Interfaces;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Welsarex.Lync.CI.Manager
{
    public class SettingsProperty : XmlHelper, INotifyPropertyChanged
    {
        #region Instance

        /// <summary>
        /// Created on the first read of Instance; SubGroupName is set to "General" there as well as
        /// in the constructor.
        /// </summary>
        private static SettingsProperty _instance;

        [AttrIgnore(Ignore = true)]
        public static SettingsProperty Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SettingsProperty();
                    _instance.SubGroupName = "General";
                }
                return _instance;
            }
        }

        #endregion
        /// <summary>
        /// Builds LanguageList from the language manager's codes, keeping only those in
        /// Global.ActiveLanguages; e.g. codes en, de and fr with only en and de active give two
        /// entries, each mapped to its value from GetLangCodeList. The pre-load hook is attached
        /// last, so provisioning runs when the base class raises it.
        /// </summary>
        public SettingsProperty()
            : base()
        {

            base.SubGroupName = "General";
            LanguageList = new Dictionary<string, string>();
            var validLanguages = LangManager.GetLangCodeList();
            foreach(var k in LangManager.GetLangCodeList().Keys)
            {
                if (Global.ActiveLanguages.Contains(k))
                    LanguageList.Add(k, validLanguages[k]);
            }
            base.OnPreLoaded += SettingsProperty_OnPreLoaded;
        }

        /// <summary>
        /// A cancelled pre-load skips provisioning entirely.
        /// </summary>
        private void SettingsProperty_OnPreLoaded(object sender, bool isCancel)
        {
            if (!isCancel)
            {
                loadXml();
            }
        }

        private void loadXml()
        {
            try
            {
                // Provisioning runs only when ProvisioningFileData or SettingsXml has text; the
                // settings are then flagged as provisioned and a parser is picked by platform
                // type.
                if (!string.IsNullOrEmpty(ProvisioningFileData) || (!string.IsNullOrEmpty(SettingsXml)))
                {
                    IsProvisioningSettingsXml = true;
                    if (Interfaces.Properties.PlatformType == PlatformType.Broadsoft)
                    {
                        BroadsoftProvisioning();
                    }
                    else if (Interfaces.Properties.PlatformType == PlatformType.AvayaBreeze)
                    {
                        // The JSON branch reads from SettingsXml, treats a missing settings file
                        // as a first load, and calls Save(true) straight after.
                        LoadJson(!SettingsFilePresent, SettingsXml, false);
                        Save(true);
                    }
                    else if (Interfaces.Properties.PlatformType != PlatformType.PagerOnly)
                    {
                        // The pager-only platform type falls through without provisioning; any
                        // other type reaching here throws.
                        throw new InvalidOperationException("Unknown provisioning.");
                    }
                }
                Loaded(false);

            }
            catch (Exception ex)
            {
                // Any exception above, including that one, ends up here and is only logged, so
                // Loaded(false) is not called in that case.
                ex.Log("loadXml");
            }
        }

        /// <summary>
        /// Reads four fixed nodes under /isphone_config/phone_settings, each optional: a missing or
        /// empty node leaves its setting as it was. ProvisioningFileData wins over SettingsXml when
        /// both have text.
        /// </summary>
        private void BroadsoftProvisioning()
        {
            StringReader stringReader = null;
            if (!string.IsNullOrEmpty(ProvisioningFileData))
            {
                stringReader = new StringReader(ProvisioningFileData);
            }
            else
            {
                stringReader = new StringReader(SettingsXml);
            }

            // DTDs are ignored and no XmlResolver is set, so no external resources are fetched
            // while parsing.
            var XpathDoc = new XPathDocument(XmlReader.Create(stringReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }));
            var rootNavigator = XpathDoc.CreateNavigator();
            // No namespaces are added to the manager, so the paths below match only elements in no
            // namespace.
            var nsmgr = new XmlNamespaceManager(rootNavigator.NameTable);

            XPathNavigator node = rootNavigator.SelectSingleNode("/isphone_config/phone_settings/windowsstartup", nsmgr);
            // Value text that bool.Parse rejects, e.g. "yes", gives false. A node with no
            // attributes becomes read-only; an isreadonly attribute sets the flag, with unparsable
            // text meaning read-only; attributes without isreadonly leave the flag as it was.
            // Example: <windowsstartup isreadonly="false">True</windowsstartup> sets
            // WindowsStartup true and IsReadOnlyWindowsStartup false.
            if (node != null && !string.IsNullOrEmpty(node.Value))
            {
                try
                {
                    // Assigning WindowsStartup writes to the registry through
                    // RegistryWindowsStartup.
                    WindowsStartup = bool.Parse(node.Value);
                }
                catch
                {
                    WindowsStartup = false;
                }
                if (node.HasAttributes)
                {
                    var isreadonlyAtt = node.GetAttribute("isreadonly", string.Empty);
                    if (!string.IsNullOrEmpty(isreadonlyAtt))
                    {
                        try
                        {
                            IsReadOnlyWindowsStartup = bool.Parse(isreadonlyAtt);

                        }
                        catch
                        {
                            IsReadOnlyWindowsStartup = true;
                        }
                    }

                }
                else
                {
                    IsReadOnlyWindowsStartup = true;
                }

            }


            // Same value and read-only rules as windowsstartup above.
            node = rootNavigator.SelectSingleNode("/isphone_config/phone_settings/showkeypad", nsmgr);
            if (node != null && !string.IsNullOrEmpty(node.Value))
            {
                try
                {
                    ShowKeypad = bool.Parse(node.Value);
                }
                catch
                {
                    ShowKeypad = false;
                }
                if (node.HasAttributes)
                {
                    var isreadonlyAtt = node.GetAttribute("isreadonly", string.Empty);
                    if (!string.IsNullOrEmpty(isreadonlyAtt))
                    {
                        try
                        {
                            IsReadOnlyShowKeypad = bool.Parse(isreadonlyAtt);

                        }
                        catch
                        {
                            IsReadOnlyShowKeypad = true;
                        }
                    }

                }
                else
                {
                    IsReadOnlyShowKeypad = true;
                }

            }

            // Same value and read-only rules as windowsstartup above.
            node = rootNavigator.SelectSingleNode("/isphone_config/phone_settings/disablemessagecenter", nsmgr);
            if (node != null && !string.IsNullOrEmpty(node.Value))
            {
                try
                {
                    DisableMessageCenter = bool.Parse(node.Value);
                }
                catch
                {
                    DisableMessageCenter = false;
                }
                if (node.HasAttributes)
                {
                    var isreadonlyAtt = node.GetAttribute("isreadonly", string.Empty);
                    if (!string.IsNullOrEmpty(isreadonlyAtt))
                    {
                        try
                        {
                            IsReadOnlyDisableMessageCenter = bool.Parse(isreadonlyAtt);

                        }
                        catch
                        {
                            IsReadOnlyDisableMessageCenter = true;
                        }
                    }

                }
                else
                {
                    IsReadOnlyDisableMessageCenter = true;
                }


            }
            node = rootNavigator.SelectSingleNode("/isphone_config/phone_settings/ArrayOfDialPlanRule", nsmgr);
            // Value is the node's concatenated text and serves only as a non-empty test;
            // LoadFromXml gets the whole element, its own tag included, through OuterXml.
            if (node != null && !string.IsNullOrEmpty(node.Value))
            {
                CoreManager.LyncSearchRule.LoadFromXml(node.OuterXml);
            }

        }

   

        /// <summary>
        /// Merges current settings into the JSON file at fileName and rewrites it, for the JSON
        /// platform type only. If the file cannot be read or parsed, the error is logged and the
        /// merge starts from a new empty provisioning object; since both parses share one try, such
        /// a failure also leaves oldContent unparsed.
        /// </summary>
        internal void SaveJson(string fileName, bool forceReadOnly, string oldContent)
        {
            if (Interfaces.Properties.PlatformType != PlatformType.AvayaBreeze)
                return;

            var provisioning = new AvayaBreezeProvisioning();
            AvayaBreezeProvisioning oldProvisioning = null;

            try
            {
                provisioning = Utils.Deserialize<AvayaBreezeProvisioning>(File.ReadAllText(fileName));
                if (!string.IsNullOrEmpty(oldContent))
                    oldProvisioning = Utils.Deserialize<AvayaBreezeProvisioning>(oldContent);
            }
            catch (Exception ex)
            {
                ex.Log("SaveJson");
            }

            // Eight names, four values and their read-only flags, are copied one by one through
            // CopyPropertyToProvisioning along with forceReadOnly and the old provisioning.
            foreach (var k in new[] { "ShowKeypad", "WindowsStartup", "ShowQuickCallSidebar", "ShowQuickAccess"
        ,"IsReadOnlyShowKeypad", "IsReadOnlyWindowsStartup", "IsReadOnlyShowQuickCallSidebar" , "IsReadOnlyShowQuickAccess", })
            {
                Utils.CopyPropertyToProvisioning(provisioning, k, Instance, forceReadOnly, oldProvisioning);
            }

            // The live dial rules always replace whatever rules the file held.
            provisioning.SearchRules = CoreManager.LyncSearchRule.DialRules.ToArray();

            // IsReadOnlySearchRules precedence: forceReadOnly gives true, otherwise the flag from
            // oldContent, otherwise the live rule set's IsReadOnly.
            if (forceReadOnly)
                provisioning.IsReadOnlySearchRules = true;
            else if (oldProvisioning != null)
                provisioning.IsReadOnlySearchRules = oldProvisioning.IsReadOnlySearchRules;
            else
                provisioning.IsReadOnlySearchRules = CoreManager.LyncSearchRule.IsReadOnly;

            var json = Utils.Serialize(provisioning);

            // Round-trips through JToken so the file is written as indented JSON.
            json = JToken.Parse(json).ToString(Newtonsoft.Json.Formatting.Indented);

            // Overwrites the file; errors from this write are not caught here.
            File.WriteAllText(fileName, json);
        }

        /// <summary>
        /// Applies a JSON provisioning document to this instance and to the dial-rule set, for the
        /// JSON platform type only. firstTime and forceReadWrite go to each property copy;
        /// forceReadWrite also makes the rules editable whatever the document says.
        /// </summary>
        public void LoadJson(bool firstTime, string json, bool forceReadWrite)
        {
            if (Interfaces.Properties.PlatformType != PlatformType.AvayaBreeze)
                return;

            var provisioning = Utils.Deserialize<AvayaBreezeProvisioning>(json);

            // Only the four value names are listed here, whereas SaveJson also names their
            // read-only flags.
            foreach (var k in new[] { "ShowKeypad", "WindowsStartup", "ShowQuickCallSidebar", "ShowQuickAccess"})
            {
                Utils.CopyPropertyFromProvisioning(this, k, provisioning, firstTime, forceReadWrite);
            }

            if (forceReadWrite)
                CoreManager.LyncSearchRule.IsReadOnly = false;
            else
                CoreManager.LyncSearchRule.IsReadOnly = provisioning.IsReadOnlySearchRules;

            // Rules are replaced and saved to their own file only when the rule set uses
            // provisioning; otherwise only its read-only flag changes.
            if (CoreManager.LyncSearchRule.UseProvisioning)
            {
                CoreManager.LyncSearchRule.DialRules.Clear();

                foreach (var rule in provisioning.SearchRules)
                {
                    CoreManager.LyncSearchRule.DialRules.Add(rule);
                }

                CoreManager.LyncSearchRule.SaveToFile();
            }
            // An empty property name signals that all properties changed, so listeners re-read
            // every value after the bulk copy.
            RaiseAllPropertiesChanged();
            CoreManager.LyncSearchRule.RaisePropertyChanged();
        }


        /// <summary>
        /// The conference settings start as empty strings.
        /// </summary>
        private string _confBridgeNumber = string.Empty;

        public string ConfBridgeNumber
        {
            get { return _confBridgeNumber; }
            set { _confBridgeNumber = value; RaisePropertyChanged("ConfBridgeNumber"); }
        }

        [AttrIgnore(Ignore = true)]
        public bool IsReadOnlyConfBridgeNumber { get; set; }

        private string _confAccessPinCode = string.Empty;

        public string ConfAccessPinCode
        {
            get { return _confAccessPinCode; }
            set { _confAccessPinCode = value; RaisePropertyChanged("ConfAccessPinCode"); }
        }

        [AttrIgnore(Ignore = true)]
        public bool IsReadOnlyConfAccessPinCode { get; set; }

        private string _confRoomWebUrl = string.Empty;

        public string ConfRoomWebUrl
        {
            get { return _confRoomWebUrl; }
            set { _confRoomWebUrl = value; RaisePropertyChanged("ConfRoomWebUrl"); }
        }

        [AttrIgnore(Ignore = true)]
        public bool IsReadOnlyConfRoomWebUrl { get; set; }


        /// <summary>
        /// Has no backing field: each read queries and each write changes the registry through
        /// RegistryWindowsStartup.
        /// </summary>
        [AttrIgnore(Ignore = true)]
        public bool WindowsStartup
        {
            get { return RegistryWindowsStartup; }
            set { RegistryWindowsStartup = value; RaisePropertyChanged("WindowsStartup"); }
        }

        private bool _disableMessageCenter;

        public bool DisableMessageCenter
        {
            get { return _disableMessageCenter; }
            set { _disableMessageCenter = value; RaisePropertyChanged("DisableMessageCenter"); }
        }

        private bool _showKeypad;
        public bool ShowKeypad
        {
            get { return _showKeypad; }
            set { _showKeypad = value; RaisePropertyChanged("ShowKeypad"); }
        }

        private bool _showQuickCallSidebar;
        public bool ShowQuickCallSidebar
        {
            get { return _showQuickCallSidebar; }
            set { _showQuickCallSidebar = value; RaisePropertyChanged("ShowQuickCallSidebar"); }
        }

        private bool _showQuickAccess;
        public bool ShowQuickAccess
        {
            get { return _showQuickAccess; }
            set { _showQuickAccess = value; RaisePropertyChanged("ShowQuickAccess"); }
        }

        /// <summary>
        /// Defaults: CallWinClose, CallWinOutOpen and ToasterInOpen start true and the other
        /// call-window and toaster flags false, so with defaults popUpWindow opens the call window
        /// for outgoing calls but not for incoming ones.
        /// </summary>
        private bool _callWinClose = true;
        public bool CallWinClose
        {
            get { return _callWinClose; }
            set { _callWinClose = value; RaisePropertyChanged("CallWinClose"); }
        }

        private bool _callWinInOpen;
        public bool CallWinInOpen
        {
            get { return _callWinInOpen; }
            set { _callWinInOpen = value; RaisePropertyChanged("CallWinInOpen"); }
        }

        private bool _callWinInForeground;
        public bool CallWinInForeground
        {
            get { return _callWinInForeground; }
            set { _callWinInForeground = value; RaisePropertyChanged("CallWinInForeground"); }
        }

        private bool _callWinInActivate;
        public bool CallWinInActivate
        {
            get { return _callWinInActivate; }
            set { _callWinInActivate = value; RaisePropertyChanged("CallWinInActivate"); }
        }

        private bool _callWinOutOpen = true;
        public bool CallWinOutOpen
        {
            get { return _callWinOutOpen; }
            set { _callWinOutOpen = value; RaisePropertyChanged("CallWinOutOpen"); }
        }

        private bool _callWinOutForeground;
        public bool CallWinOutForeground
        {
            get { return _callWinOutForeground; }
            set { _callWinOutForeground = value; RaisePropertyChanged("CallWinOutForeground"); }
        }

        private bool _callWinOutActivate;
        public bool CallWinOutActivate
        {
            get { return _callWinOutActivate; }
            set { _callWinOutActivate = value; RaisePropertyChanged("CallWinOutActivate"); }
        }

        private bool _toasterInOpen = true;
        public bool ToasterInOpen
        {
            get { return _toasterInOpen; }
            set { _toasterInOpen = value; RaisePropertyChanged("ToasterInOpen"); }
        }

        private bool _toasterInActivate;
        public bool ToasterInActivate
        {
            get { return _toasterInActivate; }
            set { _toasterInActivate = value; RaisePropertyChanged("ToasterInActivate"); }
        }

        [AttrIgnore(Ignore = true)]
        public bool IsReadOnlyShowKeypad { get; set; }
        [AttrIgnore(Ignore = true)]
        public bool IsReadOnlyShowQuickCallSidebar { get; set; }
        [AttrIgnore(Ignore = true)]
        public bool IsReadOnlyShowQuickAccess { get; set; }
        [AttrIgnore(Ignore = true)]
        public bool IsReadOnlyDockable { get; set; }
        [AttrIgnore(Ignore = true)]
        public bool IsReadOnlyIntegrate { get; set; }
        [AttrIgnore(Ignore = true)]
        public bool IsReadOnlyCloseWindowAfterCall { get; set; }
        [AttrIgnore(Ignore = true)]
        public bool IsReadOnlyWindowsStartup { get; set; }
        [AttrIgnore(Ignore = true)]
        public bool IsReadOnlyStopWithLync { get; set; }
        [AttrIgnore(Ignore = true)]
        public bool IsReadOnlyDisableMessageCenter { get; set; }
        /// <summary>
        /// Filled once in the constructor from the active languages.
        /// </summary>
        [AttrIgnore(Ignore = true)]
        public Dictionary<string, string> LanguageList { get; set; }
        /// <summary>
        /// Stored in LangManager rather than here; the setter changes the language manager's code
        /// before notifying.
        /// </summary>
        [AttrIgnore(Ignore = true)]
        public string SelectedLanguage
        {
            get
            {
                return LangManager.LangCode;
            }
            set
            {
                LangManager.SetLangCode(value);
                RaisePropertyChanged("SelectedLanguage");
            }
        }

        [AttrIgnore(Ignore = true)]
        public bool IsReadOnlyIEDialRegex { get; set; }

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling member's name when none is passed; the setters in
        /// this class pass it explicitly.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        protected void RaiseAllPropertiesChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
        #endregion

        #region WindowsStartup Registry
        /// <summary>
        /// Static and stateless: each access opens
        /// HKCU\Software\Microsoft\Windows\CurrentVersion\Run, and because CreateSubKey creates the
        /// key when absent, even the getter can create it.
        /// </summary>
        [AttrIgnore(Ignore = true)]
        public static bool RegistryWindowsStartup
        {
            get
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run"))
                {
                    // Startup counts as enabled whenever the fixed value name exists, whatever
                    // path it holds.
                    return key != null && (key.GetValue("Lync_Addon") != null);
                }
            }
            set
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(
                 "Software\\Microsoft\\Windows\\CurrentVersion\\Run"))
                {
                    if (key != null)
                    {
                        if (value)
                        {
                            // The directory comes from the executing assembly's CodeBase URI
                            // converted to a local path, and the fixed executable name is appended
                            // to it.
                            string ApplicationExeDir = new System.Uri(
                            System.IO.Path.GetDirectoryName(
                            System.Reflection.Assembly.GetExecutingAssembly().CodeBase)).LocalPath;


                            key.SetValue("Lync_Addon", System.IO.Path.Combine(ApplicationExeDir,
                                 "Welsarex.Lync.CI.Manager.exe"));
                        }
                        else
                        {
                            // Deleted only when present, because RegistryKey.DeleteValue(name)
                            // throws when the value is missing.
                            if (key.GetValue("Lync_Addon") != null)
                            {
                                key.DeleteValue("Lync_Addon");
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
