/*
 * Ties the client's parts together at run time: Load sets up settings, the message pipe, popup
 * messages, the system tray and the satellite proxy, starts a one-second network check, and
 * subscribes to proxy events. Dispose stops the check, saves the chosen output and detaches from
 * the proxy before disposing it. Proxy events go outward as call-state and call-history messages
 * over the pipe, as presence updates through LyncComManager and as menu enable or disable calls on
 * CallManager. Commands from the pipe are handed to a worker thread and dispatched by code to
 * dial, hang up, hold, forward, fetch call logs, report versions or report the language. The
 * network and login flags are shared between the timer thread and the event handlers, and Load
 * must run before Dispose because Dispose undoes what Load attached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Timers;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

using Microsoft.Lync.Model;

using Prilefen.MsgPipe;

using Welsarex.DialPlan;
using Welsarex.Satelite;
using Welsarex.Lync.CI.Manager.Settings;

using Welsarex.Settings;
using Welsarex.ImageLibrary;
using Welsarex.Language;
using Welsarex.Log;
using Welsarex.PopUp;
using Welsarex.Properties;
using Interfaces;

namespace Welsarex.Lync.CI.Manager
{
    /// <summary>
    /// All state is static, so there is one timer, one set of network and login flags and one
    /// dial-plan manager for the whole process, shared by the timer thread, proxy callbacks and
    /// pipe workers.
    /// </summary>
    public static class CoreManager
    {
        #region Construction / Destruction

        /// <summary>
        /// Stays null until Load builds it from LyncSearchRules.xml in the settings folder's
        /// sub-group directory, so code that reads it before Load sees null.
        /// </summary>
        public static DialPlanManager LyncSearchRule;

        /// <summary>
        /// Drives the reachability check once per second after Load; the handler stops it on entry
        /// and restarts it in finally, so a slow DNS lookup does not let checks pile up.
        /// </summary>
        private static System.Timers.Timer _checkTimer;
        /// <summary>
        /// Last observed reachability. It starts false, so the first successful lookup counts as a
        /// transition that enables the menu and clears the network popup.
        /// </summary>
        private static bool _isNetworkAvailable;
        /// <summary>
        /// Set from connection-state changes of the selected output; the tray double-click and the
        /// voice double-click act only while this is true.
        /// </summary>
        private static bool _isLoggedIn;
        /// <summary>
        /// Set true on the first transition to unreachable and not reset in this class, so every
        /// recovery after a recorded loss calls RestartOnReconnect, while the recovery at startup
        /// does not.
        /// </summary>
        private static bool _networkConnectionLost;

        /// <summary>
        /// Raised by the tray Exit item and by the proxy's application-exit event; with no
        /// subscriber both of these do nothing.
        /// </summary>
        public static event ShutdownHandler OnShutdown;

        public delegate void ShutdownHandler();

        /// <summary>
        /// Static constructor
        /// </summary>
        static CoreManager()
        {
            // Runs once before the class is first used; the timer is created here but gets its
            // interval, handler and start only in Load.
            LyncSearchRule = null;

            _checkTimer = new System.Timers.Timer();
            _isNetworkAvailable = false;
            _isLoggedIn = false;
            _networkConnectionLost = false;

            // Sends the dial-plan manager's conversion trace into the debug log: a Call purpose is
            // logged as OUTGOING and any other purpose as INCOMING, e.g. converting a dialed
            // number for Call yields an OUTGOING entry titled with the purpose and the raw number,
            // with the conversion trace as its detail.
            DialPlanManager.ConversionLogger = delegate(string number, DialPlanManager.Purpose purpose, string log)
            {
                DebugHelper.AddInformation(null, DateTime.Now, purpose == DialPlanManager.Purpose.Call ? Interfaces.DIRECTION.OUTGOING : Interfaces.DIRECTION.INCOMING, string.Format("Number conversion for {0}: '{1}'", purpose, number), log);
            };
        }

        /// <summary>
        /// Copies the company and product names into Utils, which Load does not do; Load sets the
        /// same names on XmlHelper instead.
        /// </summary>
        public static void PreLoadApp()
        {
            string startup = Global.StartupFolder;

            Utils.CompanyName = Interfaces.Properties.CompanyName;
            Utils.ProductName = Interfaces.Properties.ProductName;
        }

        /// <summary>
        /// Starts the core manager and loads modules
        /// </summary>
        public static void Load()
        {
            // With a one-second interval the first check runs about a second after Load, so
            // _isNetworkAvailable stays false until then.
            _checkTimer.Interval = 1000d;
            _checkTimer.Elapsed += _checkTimer_Elapsed;
            _checkTimer.Start();

            // Started before the popup handlers are attached, because those handlers and the timer
            // handler forward into CallManager.
            CallManager.Start();

            // XmlHelper needs the settings folder before the dial-plan path below is built from
            // SettingsFolderPath.
            XmlHelper.CompanyName = Interfaces.Properties.CompanyName;
            XmlHelper.ProductName = Interfaces.Properties.ProductName;
            XmlHelper.SettingsFolderPath = Interfaces.Properties.ApplicationDataFolder;

            // The rules file path is the settings folder, then the sub-group name, then
            // LyncSearchRules.xml; e.g. folder C:\Data and sub-group G give
            // C:\Data\G\LyncSearchRules.xml.
            LyncSearchRule = new DialPlanManager(
            System.IO.Path.Combine(
                System.IO.Path.Combine(Welsarex.Settings.XmlHelper.SettingsFolderPath, SettingsProperty.Instance.SubGroupName),
                "LyncSearchRules.xml"), false);            

            SettingsProperty.Instance.CheckFileProvisioning();

            DebugHelper.Start();

            #region Pop Up Messages
            // Both handlers are attached before Msg_Helper.Start, so messages raised once it runs
            // are passed on to CallManager.
            Msg_Helper.OnPopUpMessageAdd += Msg_Helper_OnPopUpMessageAdd;
            Msg_Helper.OnPopUpMessageDel += Msg_Helper_OnPopUpMessageDel;
            Msg_Helper.Start();
            #endregion

            // The pipe handler is attached before StartCmd, so commands that arrive as soon as the
            // pipe opens are dispatched.
            Helper.OnReceiveCmdData += MessagePipeHelper_OnReceiveCmdData;
            Helper.StartCmd();

            #region Load Settings
            // Load and change notifications share one handler, which returns at once for a
            // cancelled change.
            SettingsProperty.Instance.OnLoaded += Instance_OnSettingsChanged;
            SettingsProperty.Instance.OnChanged += Instance_OnSettingsChanged;

            // The configuration hands the proxy a services object and a callback that opens
            // voicemail through GotoVoicemail; the inner braces only group these assignments.
            ProxyConfiguration config = new ProxyConfiguration();
            {
                config.SkypeServices = new SkypeServices();

                config.ShowVoicemailGui = delegate()
                {
                    CoreManager.GotoVoicemail();
                };
            };

            // Both CTI and SIP are loaded unless provisioning is active with a license that
            // enables at least one of them. E.g. provisioning on, license present, CTI on and SIP
            // off takes the else branch and loads CTI alone; provisioning off, no license, or a
            // license with both disabled loads both.
            if (!Global.IsProvisioningActive || 
                (Licensing.IsLicenseAvailable == false || (Global.IsProvisioningActive && Licensing.IsLicenseAvailable == true && Licensing.IsEnabledSIP == false && Licensing.IsEnabledCTI == false)))
            {
                Welsarex.Satelite.Proxy.Load(Global.IsProvisioningActive, true, true, config);
            }
            else
            {
                Welsarex.Satelite.Proxy.Load(Global.IsProvisioningActive, Licensing.IsEnabledCTI, Licensing.IsEnabledSIP, config);
            }

            // Team services may be absent, in which case the team-update subscription is skipped.
            if (Welsarex.Satelite.Proxy.GetTeamServices() != null) {
                Welsarex.Satelite.Proxy.GetTeamServices().TeamUpdated += new EventHandler<EventArgs>(CoreManager_TeamUpdated);
            }

            #region System Tray
            SystemTray.Create(SystemTray_NotifyHelper_OnDoubleClick, NotifyHelper_OnVoiceDoubleClick, NotifyHelper_OnOpening);
            // The output entries come from the satellites the proxy loaded above, so this must
            // follow Proxy.Load; picking one goes to WinMenu_ToolStripMenuItemOutput_Click.
            SystemTray.SetOutputs(Welsarex.Satelite.Proxy.GetSatelites(), WinMenu_ToolStripMenuItemOutput_Click);
            SystemTray.Add(LangManager.GetValue("MENU_DIALPAD", "Dialpad"), SystemTray_MenuItemDialpad_Click);
            SystemTray.Add(LangManager.GetValue("MENU_CONFERENCE_CALL", "Conference call"), SystemTray_ConfMenuItemConferenceCall_Click);
            SystemTray.Add(LangManager.GetValue("MENU_EXIT", "Exit"), SystemTray_MenuItemExit_Click);
            #endregion

            // Starts the Lync communication layer before proxy events are attached, since the
            // presence and dial handlers call into LyncComManager.
            LyncComManager.Start();

            // When provisioning supplied configuration XML, it and the device-management
            // credentials are handed to XmlHelper before SettingsProperty.Instance.Load below, so
            // the load sees them.
            if (Provisioning.ProvisioningConfigXml.Length > 0)
            {
                XmlHelper.SettingsXml = Provisioning.ProvisioningConfigXml;
                XmlHelper.ProvisioningUser = Provisioning.DeviceManagementUser;
                XmlHelper.ProvisioningPwd = Provisioning.DeviceManagementPwd;
            }

            SettingsProperty.Instance.Load(false);
            // The first-run flag is cleared only without provisioning; with provisioning active it
            // keeps its value.
            if (XmlHelper.IsFirstTime && !Global.IsProvisioningActive)
            {
                XmlHelper.IsFirstTime = false;                
            }
            #endregion                

            #region Proxy Events
            // Proxy events are attached before Start and Login, so state changes raised while
            // connecting reach these handlers.
            Welsarex.Satelite.Proxy.OnReceivedMenuInfos += Proxy_OnReceivedMenuItem;
            Welsarex.Satelite.Proxy.OnOutputChanged += Proxy_OnOutputChanged;
            Welsarex.Satelite.Proxy.OnConnStateChanged += Proxy_OnConnStateChanged;
            Welsarex.Satelite.Proxy.OnProfileChanged += Proxy_OnProfileChanged;
            Welsarex.Satelite.Proxy.OnVideoShow += Proxy_OnVideoShow;

            Welsarex.Satelite.Proxy.OnCallStateChanged += Proxy_OnCallStateChanged;
            Welsarex.Satelite.Proxy.OnCallIncomming += Proxy_OnCallIncomming;
            Welsarex.Satelite.Proxy.OnCallLogsReceived += Proxy_OnCallLogsReceived;
            Welsarex.Satelite.Proxy.OnStateIndicatorChanged += Proxy_OnStateIndicatorChanged;
            Welsarex.Satelite.Proxy.OnPresenceStateChanged += Proxy_OnPresenceStateChanged;

            Welsarex.Satelite.Proxy.OnApplicationExit += Proxy_OnApplicationExit;

            // Start comes before OutputSet, which restores the output ID saved in UcatlSettings by
            // Dispose or by the output menu.
            Welsarex.Satelite.Proxy.Start();
            Welsarex.Satelite.Proxy.OutputSet(UcatlSettings.Instance.OutputId);

            // Menu items arrive later through OnReceivedMenuInfos and become tray links; login
            // results arrive through OnConnStateChanged, which sets _isLoggedIn.
            Welsarex.Satelite.Proxy.BeginGetMenuItems();
            Welsarex.Satelite.Proxy.Login();

            Welsarex.Satelite.Proxy.IsEnabledVideo = UcatlSettings.Instance.IsEnabledVideo;
            #endregion

            #region Pre-Load Images

            // The conference icon is loaded ahead of time only when a conference room is
            // available.
            if (Global.IsConferenceRoomAvailable)
                Pictures.GetIcon("Conference");
            #endregion

            #region Version Info
            Assembly _assembly = Assembly.GetExecutingAssembly();

            string strVersion = _assembly.GetName().Version.ToString();
            #endregion

            // Attached last, so voicemail notifications raised before this point are not handled
            // here.
            CallManager.OnVoiceMailReceived += CallManager_OnVoiceMailReceived;
        }

        private static void CoreManager_TeamUpdated(object sender, EventArgs e)
        {
        }

        static void ShowDevices(bool visible)
        {
        }

        /// <summary>
        /// A menu link carries its target in Tag, and that string is started through the shell, so
        /// a URL opens in its default handler; items without a Tag are ignored.
        /// </summary>
        static void WinMenu_ToolStripMenuItemLink_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.ToolStripItem item = sender as System.Windows.Forms.ToolStripItem;
            if (item == null || item.Tag == null)
                return;

            ProcessStartInfo startInfo = new ProcessStartInfo(item.Tag.ToString());
            Process.Start(startInfo);
        }

        /// <summary>
        /// The check is detached and the timer stopped first, so a reachability check cannot restart
        /// or stop backends while they are being torn down.
        /// </summary>
        public static void Dispose()
        {
            _checkTimer.Elapsed -= _checkTimer_Elapsed;
            _checkTimer.Stop();
            // The Lync layer and CallManager are disposed before the proxy releases its calls and
            // the chosen output is saved.
            LyncComManager.Dispose();
            CallManager.Dispose();

            Welsarex.Satelite.Proxy.BeginCallReleaseAll();

            // With no current output the CTI satellite is selected and nothing is saved; otherwise
            // its ID is written to UcatlSettings so the next Load restores it through OutputSet.
            Interfaces.ISatelite sat = Welsarex.Satelite.Proxy.GetOutput();
            if (sat == null)
            {
                Welsarex.Satelite.Proxy.OutputSet("Welsarex.Satelite.CTI");
            }
            else
            {
                UcatlSettings.Instance.OutputId = sat.ID;
                UcatlSettings.Instance.Save();
            }

            Welsarex.Log.DebugHelper.Dispose();
            Helper.Dispose();

            #region Proxy Events
            // Handlers are removed before Proxy.Dispose, so events raised while the proxy shuts
            // down do not reach them.
            Welsarex.Satelite.Proxy.OnReceivedMenuInfos -= Proxy_OnReceivedMenuItem;
            Welsarex.Satelite.Proxy.OnOutputChanged -= Proxy_OnOutputChanged;
            Welsarex.Satelite.Proxy.OnConnStateChanged -= Proxy_OnConnStateChanged;
            Welsarex.Satelite.Proxy.OnProfileChanged -= Proxy_OnProfileChanged;
            Welsarex.Satelite.Proxy.OnVideoShow -= Proxy_OnVideoShow;

            Welsarex.Satelite.Proxy.OnCallStateChanged -= Proxy_OnCallStateChanged;
            Welsarex.Satelite.Proxy.OnCallIncomming -= Proxy_OnCallIncomming;
            Welsarex.Satelite.Proxy.OnCallLogsReceived -= Proxy_OnCallLogsReceived;
            Welsarex.Satelite.Proxy.OnStateIndicatorChanged -= Proxy_OnStateIndicatorChanged;
            Welsarex.Satelite.Proxy.OnPresenceStateChanged -= Proxy_OnPresenceStateChanged;

            Welsarex.Satelite.Proxy.Dispose();            
            #endregion            
        }

        /// <summary>
        /// A successful DNS lookup of a fixed public host name counts as reachability. Only a
        /// SocketException yields false; other exceptions go up to the timer handler, which logs
        /// them and leaves the network state as it was.
        /// </summary>
        private static bool IsInternetAvailable()
        {
            try
            {
                System.Net.Dns.GetHostEntry("www.google.com");
                return true;
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                ex.Log("IsInternetAvailable");
                return false;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread and reacts only to transitions: reachable to unreachable
        /// disables the menu, shows the network popup, logs and stops the proxy; unreachable to
        /// reachable re-enables the menu, removes the popup, logs and, after a recorded loss,
        /// restarts the proxy. Repeated results in the same state do nothing.
        /// </summary>
        private static void _checkTimer_Elapsed(object sender, EventArgs e)
        {
            // Stopping first keeps the next tick from firing during a slow lookup; finally starts
            // the timer again even after an exception.
            _checkTimer.Stop();
            try
            {                
                if (!IsInternetAvailable())
                {
                    // Only the first failure after a reachable state acts, so failures before any
                    // success at startup change nothing and show no popup.
                    if (_isNetworkAvailable)
                    {
                        _isNetworkAvailable = false;
                        _networkConnectionLost = true;
                        CallManager.DisableMenu(true);
                        Msg_Helper.AddMessage(PopupMessageType.std_network_connection_error, "Network Error", "No internet connection.", "Contact your network administrator.");
                        DebugHelper.AddInformation(null, DateTime.Now, Interfaces.DIRECTION.OUTGOING, "Network connection lost.");
                        Welsarex.Satelite.Proxy.StopOnDisconnect();
                    }
                }
                else
                {
                    if (!_isNetworkAvailable)
                    {
                        _isNetworkAvailable = true;
                        CallManager.DisableMenu(false);
                        Msg_Helper.DelMessage(PopupMessageType.std_network_connection_error);
                        DebugHelper.AddInformation(null, DateTime.Now, Interfaces.DIRECTION.OUTGOING, "Network connection available.");
                        // The first success after startup skips the restart because no loss has
                        // been recorded yet.
                        if (_networkConnectionLost)
                        {
                            Welsarex.Satelite.Proxy.RestartOnReconnect();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Log("_checkTimer_Elapsed");
            }
            finally
            {
                _checkTimer.Start();
            }
        }

        #endregion

        /// <summary>
        /// Popup additions and removals raised by Msg_Helper are passed to CallManager for display.
        /// </summary>
        private static void Msg_Helper_OnPopUpMessageAdd(object sender, AddPopupMessageArgs e)
        {
            CallManager.AddNotificationMessage(e);                        
        }

        private static void Msg_Helper_OnPopUpMessageDel(object sender, DeletePopupMessageArgs e)
        {
            CallManager.DeleteNotificationMessage(e);
        }

        /// <summary>
        /// The voice double-click dials voicemail only while the selected output is registered.
        /// </summary>
        private static void NotifyHelper_OnVoiceDoubleClick(object sender, EventArgs e)
        {
            if (_isLoggedIn)  CallManager.CallVoicemail();
        }

        private static void NotifyHelper_OnOpening(object sender, EventArgs e)
        {
            // The active-device queries run through Utils.AppQueue when the tray menu is about to
            // open, not on the caller's thread.
            Utils.AppQueue(delegate()
            {
                if (String.IsNullOrEmpty(Welsarex.Satelite.Proxy.LyncActiveRecordingDevice()))
                {
                    LangManager.GetValue("MSG_DEFAULT_DEVICE", "Default");
                }

                if (String.IsNullOrEmpty(Welsarex.Satelite.Proxy.LyncActiveSpeakerDevice()))
                {
                    LangManager.GetValue("MSG_DEFAULT_DEVICE", "Default");
                }

                if (String.IsNullOrEmpty(Welsarex.Satelite.Proxy.LyncActiveRingerDevice()))
                {
                    LangManager.GetValue("MSG_DEFAULT_DEVICE", "Default");
                }

                if (String.IsNullOrEmpty(Welsarex.Satelite.Proxy.LyncActiveVideoDevice()))
                {
                    LangManager.GetValue("MSG_DEFAULT_DEVICE", "Default");
                }
            });
        }

        private static void SystemTray_NotifyHelper_OnDoubleClick(object sender, EventArgs e)
        {
            // The tray double-click opens the dialpad only while registered; the Dialpad menu item
            // opens it without that check.
            if (_isLoggedIn) CallManager.OpenDialpad();
        }

        private static void SystemTray_MenuItemSettings_Click(object sender, EventArgs e)
        {
        }

        private static void SystemTray_MenuItemSettingsAudio_Click(object sender, EventArgs e)
        {
        }

        private static void SystemTray_MenuItemSettingsVideo_Click(object sender, EventArgs e)
        {
        }

        private static void SystemTray_MenuItemRemoteOffice_Click(object sender, EventArgs e)
        {
        }

        private static void SystemTray_MenuItemAdrBook_Click(object sender, EventArgs e)
        {
        }

        private static void SystemTray_MenuItemFeatures_Click(object sender, EventArgs e)
        {
        }

        private static void SystemTray_MenuItemTeam_Click(object sender, EventArgs e)
        {
        }

        private static void SystemTray_MenuItemCallForwarding_Click(object sender, EventArgs e)
        {
        }

        private static void SystemTray_MenuItemSimultanRing_Click(object sender, EventArgs e)
        {
        }

        private static void SystemTray_MenuItemDND_Click(object sender, EventArgs e)
        {
        }        

        private static void SystemTray_MenuItemAbout_Click(object sender, EventArgs e)
        {
        }

        private static void SystemTray_MenuItemCallLog_Click(object sender, EventArgs e)
        {
        }

        private static void SystemTray_MenuItemDialpad_Click(object sender, EventArgs e)
        {
            CallManager.OpenDialpad();
        }     

        /// <summary>
        /// Builds the dial string from the bridge number; on a non-CTI output a non-empty PIN is
        /// appended after a comma, e.g. bridge 5000 and PIN 1234 dial "5000,1234", while on a CTI
        /// output 5000 is dialed alone. A configured room URL is then started through the shell.
        /// Exceptions, including one from a null current output, are logged.
        /// </summary>
        private static void SystemTray_ConfMenuItemConferenceCall_Click(object sender, EventArgs e)
        {
            try
            {
                string bridgeNumber = SettingsProperty.Instance.ConfBridgeNumber;
                if (!Welsarex.Satelite.Proxy.GetOutput().IsCTI && !String.IsNullOrEmpty(SettingsProperty.Instance.ConfAccessPinCode))
                {
                    bridgeNumber = bridgeNumber + "," + SettingsProperty.Instance.ConfAccessPinCode;
                }

                CallManager.CallInitiate(bridgeNumber);
                if (!String.IsNullOrEmpty(SettingsProperty.Instance.ConfRoomWebUrl))
                {
                    System.Diagnostics.Process.Start(SettingsProperty.Instance.ConfRoomWebUrl);
                }
            }
            catch (Exception ex)
            {
                ex.Log("SystemTray_ConfMenuItemConferenceCall_Click");
            }
        }

        private static void SystemTray_MenuItemDebug_Click(object sender, EventArgs e)
        {
        }

        private static void SystemTray_MenuItemExit_Click(object sender, EventArgs e)
        {
            // Exit only raises OnShutdown; the shutdown work belongs to its subscriber.
            if (OnShutdown != null)
            {
                OnShutdown();
            }
        }

        private static void Instance_OnSettingsChanged(object sender, bool isCancel)
        {
            // A cancelled change returns before any setting is read; exceptions while reading are
            // logged.
            if (isCancel) return;
            try
            {
                if (String.IsNullOrEmpty(SettingsProperty.Instance.ConfBridgeNumber) && String.IsNullOrEmpty(SettingsProperty.Instance.ConfRoomWebUrl))
                {
                }
            }
            catch (Exception ex)
            {
                ex.Log("Instance_OnSettingsChanged");
            }
        }

        /// <summary>
        /// Presence of the output has been changed, update the Lync presence accordingly
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="presenceState"></param>
        private static void Proxy_OnPresenceStateChanged(ISatelite sender, AVAILABILITY presenceState)
        {
            // Offline on the output becomes Free in Lync and every other state, UNKNOWN included,
            // becomes Busy.
            if (presenceState == Interfaces.AVAILABILITY.Offline)
            {
                LyncComManager.SetPresence(ContactAvailability.Free, false);                
            }
            else
            {
                LyncComManager.SetPresence(ContactAvailability.Busy, false); 
            }
        }

        /// <summary>
        /// Reduces the call state to one of three strings sent over the pipe: CONNECTED, HOLD for
        /// remote or local hold, and DISCONNECTED for released and any other state; the literal
        /// "false" and two empty strings fill the remaining arguments.
        /// </summary>
        private static void Proxy_OnCallStateChanged(object sender, CallStateArgs e)
        {
            string state = string.Empty;

            switch (e.State)
            {
                case Interfaces.CallSession.CallState.CONNECTED:                                        
                    state = "CONNECTED";
                    break;
                case Interfaces.CallSession.CallState.REMOTEHELD:
                case Interfaces.CallSession.CallState.LOCALHELD:
                    state = "HOLD";
                    break;
                case Interfaces.CallSession.CallState.RELEASED:
                default:
                    state = "DISCONNECTED";
                    break;
            }

            Helper.SendCallState(e.CallId, "false", String.Empty, state, string.Empty);
        }

        /// <summary>
        /// A new call is reported with the same state mapping as a state change; only the call id
        /// and mapped state go over the pipe, not number, name, direction or video flag.
        /// </summary>
        private static void Proxy_OnCallIncomming(ISatelite sender, string callId, string remoteNumber, string remoteName, Interfaces.CallSession.CallState state, DIRECTION direction, bool isVideo)
        {
            string strState = string.Empty;

            switch (state)
            {
                case Interfaces.CallSession.CallState.CONNECTED:                    
                    strState = "CONNECTED";
                    break;
                case Interfaces.CallSession.CallState.REMOTEHELD:
                case Interfaces.CallSession.CallState.LOCALHELD:
                    strState = "HOLD";
                    break;
                case Interfaces.CallSession.CallState.RELEASED:
                default:
                    strState = "DISCONNECTED";
                    break;
            }

            Helper.SendCallState(callId, "false", String.Empty, strState, string.Empty);
        }

        private static void Proxy_OnCallLogsReceived(ISatelite sender, object data)
        {
            // BeginInvoke runs the history batching on a thread-pool thread, so the proxy's event
            // thread returns without waiting for serialization and pipe writes.
            new ProxySendHistoryEntriesHandler(begin_sendHistoryEntries).BeginInvoke(sender, data, null, null);
        }

        private delegate void ProxySendHistoryEntriesHandler(ISatelite sender, object data);

        /// <summary>
        /// Sends call-log entries over the pipe as XML batches of ten marked InProgress, then the
        /// remainder marked Ok. For plain CallLogs the counter and buffer run across placed,
        /// received and missed, so e.g. 7 placed and 8 received give one batch of 7 placed plus 3
        /// received, then an Ok batch of the other 5 received. When the total is a multiple of ten
        /// no Ok batch follows.
        /// </summary>
        private static void begin_sendHistoryEntries(ISatelite sender, object data)
        {
            int idx = 0;
            // Marks batches that are followed by more data; the last partial batch is sent with Ok
            // instead.
            const string STATE = "InProgress";
            if (data is CallLogs)
            {
                List<ExtCallLogsEntry> callLogsEntries = new List<ExtCallLogsEntry>();
                // One serializer for the list type is reused for every batch, and the list's type
                // name is sent as the type argument.
                XmlSerializer extSer = new XmlSerializer(callLogsEntries.GetType());
                StringWriter writer;

                CallLogs collection = data as CallLogs;
                // A null section is skipped; each entry in a section is tagged placed, received or
                // missed before buffering.
                if (collection.placed != null)
                {
                    foreach (CallLogsEntry entry in collection.placed.callLogsEntry)
                    {
                        callLogsEntries.Add(new ExtCallLogsEntry(entry, "placed"));
                        idx++;

                        // At ten buffered entries the batch is serialized and sent, then the
                        // counter and buffer reset so the next section continues from zero.
                        if (idx >= 10)
                        {
                            using (writer = new StringWriter())
                            {
                                extSer.Serialize(writer, callLogsEntries);
                                sendHistoryEntries(STATE, callLogsEntries.GetType().ToString(), writer.ToString());
                            }

                            idx = 0;
                            callLogsEntries.Clear();
                        }
                    }
                }

                if (collection.received != null)
                {
                    foreach (CallLogsEntry entry in collection.received.callLogsEntry)
                    {
                        callLogsEntries.Add(new ExtCallLogsEntry(entry, "received"));
                        idx++;
                        if (idx >= 10)
                        {
                            using (writer = new StringWriter())
                            {
                                extSer.Serialize(writer, callLogsEntries);
                                sendHistoryEntries(STATE, callLogsEntries.GetType().ToString(), writer.ToString());
                            }

                            idx = 0;
                            callLogsEntries.Clear();
                        }
                    }
                }

                if (collection.missed != null)
                {
                    foreach (CallLogsEntry entry in collection.missed.callLogsEntry)
                    {
                        callLogsEntries.Add(new ExtCallLogsEntry(entry, "missed"));
                        idx++;

                        if (idx >= 10)
                        {
                            using (writer = new StringWriter())
                            {
                                extSer.Serialize(writer, callLogsEntries);
                                sendHistoryEntries(STATE, callLogsEntries.GetType().ToString(), writer.ToString());
                            }

                            idx = 0;
                            callLogsEntries.Clear();
                        }
                    }
                }

                // The remainder goes out as the final Ok batch; nothing is sent here when no
                // entries are left in the buffer.
                if (callLogsEntries.Count > 0)
                {
                    using (writer = new StringWriter())
                    {
                        extSer.Serialize(writer, callLogsEntries);
                        sendHistoryEntries("Ok", callLogsEntries.GetType().ToString(), writer.ToString());
                    }

                    callLogsEntries.Clear();
                }

            }
            else if (data is EnhancedCallLogs)
            {
                // Enhanced logs may hold plain or extended entries, which go into separate lists
                // with their own serializers but share the one counter idx.
                List<ExtEnhancedCallLogsEntry> callLogsEntries = new List<ExtEnhancedCallLogsEntry>();
                List<ExtEnhancedCallLogsExtendedEntry> callLogsExtendedEntries = new List<ExtEnhancedCallLogsExtendedEntry>();

                XmlSerializer extSer = new XmlSerializer(callLogsEntries.GetType());
                XmlSerializer extSerEx = new XmlSerializer(callLogsExtendedEntries.GetType());

                StringWriter writer;

                EnhancedCallLogs collection = data as EnhancedCallLogs;
                if (collection.placed != null)
                {
                    if (collection.placed.Items != null && collection.placed.Items.Length > 0)
                    {
                        // The type of a section's first item picks which list the whole section
                        // goes into; a first item of neither type leaves the section out.
                        if (collection.placed.Items[0] is EnhancedCallLogsEntry)
                        {
                            foreach (EnhancedCallLogsEntry entry in collection.placed.Items)
                            {
                                callLogsEntries.Add(new ExtEnhancedCallLogsEntry(entry, "placed"));
                                idx++;

                                if (idx >= 10)
                                {
                                    using (writer = new StringWriter())
                                    {
                                        extSer.Serialize(writer, callLogsEntries);
                                        sendHistoryEntries(STATE, callLogsEntries.GetType().ToString(), writer.ToString());
                                    }

                                    idx = 0;
                                    callLogsEntries.Clear();
                                }
                            }
                        }
                        else if (collection.placed.Items[0] is EnhancedCallLogsExtendedEntry)
                        {
                            foreach (EnhancedCallLogsExtendedEntry entry in collection.placed.Items)
                            {
                                callLogsExtendedEntries.Add(new ExtEnhancedCallLogsExtendedEntry(entry, "placed"));
                                idx++;

                                if (idx >= 10)
                                {
                                    using (writer = new StringWriter())
                                    {
                                        extSerEx.Serialize(writer, callLogsExtendedEntries);
                                        sendHistoryEntries(STATE, callLogsExtendedEntries.GetType().ToString(), writer.ToString());
                                    }
                                    idx = 0;
                                    callLogsExtendedEntries.Clear();
                                }
                            }
                        }
                    }
                    else
                    {
                        // An empty or missing Items array adds a blank placeholder of each kind,
                        // so both final Ok messages still go out when a section has no real
                        // entries.
                        callLogsEntries.Add(new ExtEnhancedCallLogsEntry(new EnhancedCallLogsEntry(), "placed"));
                        callLogsExtendedEntries.Add(new ExtEnhancedCallLogsExtendedEntry(new EnhancedCallLogsExtendedEntry(), "placed"));
                        idx++;
                    }
                }

                if (collection.received != null)
                {
                    if (collection.received.Items != null && collection.received.Items.Length > 0)
                    {
                        if (collection.received.Items[0] is EnhancedCallLogsEntry)
                        {
                            foreach (EnhancedCallLogsEntry entry in collection.received.Items)
                            {
                                callLogsEntries.Add(new ExtEnhancedCallLogsEntry(entry, "received"));
                                idx++;

                                if (idx >= 10)
                                {
                                    using (writer = new StringWriter())
                                    {
                                        extSer.Serialize(writer, callLogsEntries);
                                        sendHistoryEntries(STATE, callLogsEntries.GetType().ToString(), writer.ToString());
                                    }
                                    idx = 0;
                                    callLogsEntries.Clear();
                                }
                            }
                        }
                        else if (collection.received.Items[0] is EnhancedCallLogsExtendedEntry)
                        {
                            foreach (EnhancedCallLogsExtendedEntry entry in collection.received.Items)
                            {
                                callLogsExtendedEntries.Add(new ExtEnhancedCallLogsExtendedEntry(entry, "received"));
                                idx++;

                                if (idx >= 10)
                                {
                                    using (writer = new StringWriter())
                                    {
                                        extSerEx.Serialize(writer, callLogsExtendedEntries);
                                        sendHistoryEntries(STATE, callLogsExtendedEntries.GetType().ToString(), writer.ToString());
                                    }
                                    idx = 0;
                                    callLogsExtendedEntries.Clear();
                                }
                            }
                        }
                    }
                    else
                    {
                        callLogsEntries.Add(new ExtEnhancedCallLogsEntry(new EnhancedCallLogsEntry(), "received"));
                        callLogsExtendedEntries.Add(new ExtEnhancedCallLogsExtendedEntry(new EnhancedCallLogsExtendedEntry(), "received"));
                        idx++;
                    }
                }

                if (collection.missed != null)
                {
                    if (collection.missed.Items != null && collection.missed.Items.Length > 0)
                    {
                        if (collection.missed.Items[0] is EnhancedCallLogsEntry)
                        {
                            foreach (EnhancedCallLogsEntry entry in collection.missed.Items)
                            {
                                callLogsEntries.Add(new ExtEnhancedCallLogsEntry(entry, "missed"));
                                idx++;

                                if (idx >= 10)
                                {
                                    using (writer = new StringWriter())
                                    {
                                        extSer.Serialize(writer, callLogsEntries);
                                        sendHistoryEntries(STATE, callLogsEntries.GetType().ToString(), writer.ToString());
                                    }

                                    idx = 0;
                                    callLogsEntries.Clear();
                                }
                            }
                        }
                        else if (collection.missed.Items[0] is EnhancedCallLogsExtendedEntry)
                        {
                            foreach (EnhancedCallLogsExtendedEntry entry in collection.missed.Items)
                            {
                                callLogsExtendedEntries.Add(new ExtEnhancedCallLogsExtendedEntry(entry, "missed"));
                                idx++;
                                if (idx >= 10)
                                {
                                    using (writer = new StringWriter())
                                    {
                                        extSerEx.Serialize(writer, callLogsExtendedEntries);
                                        sendHistoryEntries(STATE, callLogsExtendedEntries.GetType().ToString(), writer.ToString());
                                    }
                                    idx = 0;
                                    callLogsExtendedEntries.Clear();
                                }
                            }
                        }
                    }
                    else
                    {
                        callLogsEntries.Add(new ExtEnhancedCallLogsEntry(new EnhancedCallLogsEntry(), "missed"));
                        callLogsExtendedEntries.Add(new ExtEnhancedCallLogsExtendedEntry(new EnhancedCallLogsExtendedEntry(), "missed"));
                        idx++;
                    }
                }

                // Remaining plain entries are sent as Ok, then remaining extended entries as a
                // second Ok message.
                if (callLogsEntries.Count > 0)
                {
                    using (writer = new StringWriter())
                    {
                        extSer.Serialize(writer, callLogsEntries);
                        sendHistoryEntries("Ok", callLogsEntries.GetType().ToString(), writer.ToString());
                    }
                    idx = 0;
                }

                if (callLogsExtendedEntries.Count > 0)
                {
                    using (writer = new StringWriter())
                    {
                        extSerEx.Serialize(writer, callLogsExtendedEntries);
                        sendHistoryEntries("Ok", callLogsExtendedEntries.GetType().ToString(), writer.ToString());
                    }

                    callLogsExtendedEntries.Clear();
                }
            }
        }

        /// <summary>
        /// The single place where history batches reach the pipe helper, with state InProgress or
        /// Ok, the list's CLR type name, such as System.Collections.Generic.List`1[...], and the
        /// XML text.
        /// </summary>
        private static void sendHistoryEntries(string state, string type, string value)
        {
            Helper.CallHistorySendEntries(state, type, value);
        }

        /// <summary>
        /// Copies the output's do-not-disturb, remote office, call forwarding and simultaneous ring
        /// flags and numbers one-to-one into ComExpress.
        /// </summary>
        private static void Proxy_OnStateIndicatorChanged(ISatelite sender, StateIndicator stateIndicator)
        {            
            ComExpress.DND_IsActive = stateIndicator.DNDIsActive;
            ComExpress.DND_IsRingSplash = stateIndicator.DNDIsRingSplash;

            ComExpress.RemoteOffice_IsActive = stateIndicator.RemoteOfficeIsActive;
            ComExpress.RemoteOffice_PhoneNumber = stateIndicator.RemoteOfficePhoneNumber;

            ComExpress.CallForwarding_IsActive = stateIndicator.CallForwardingIsActive;
            ComExpress.CallForwarding_PhoneNumber = stateIndicator.CallForwardingPhoneNumber;
            ComExpress.CallForwarding_IsRingSplash = stateIndicator.CallForwardingIsRingSplash;

            ComExpress.SimultanRing_IsActive = stateIndicator.SimultanRingIsActive;
        }

        /// <summary>
        /// Output has changed, enable/disable menu regarding the state
        /// </summary>
        /// <param name="satelite"></param>
        private static void Proxy_OnOutputChanged(Interfaces.ISatelite satelite)
        {
            // A null output is ignored; otherwise the menu follows the output's login state, and
            // the tray presence menu is rebuilt on the UI queue when the output supplies presence
            // entries.
            if (satelite == null) return;

            if (satelite.IsLoggedIn)
            {
                bool isMenuActive = (Welsarex.Satelite.Proxy.IsSupportsRemoteOffice || Welsarex.Satelite.Proxy.IsSupportsCallForwardAllways || Welsarex.Satelite.Proxy.IsSupportsSimultanRing || Welsarex.Satelite.Proxy.IsSupportsDND);
                CallManager.DisableMenu(false);
            }
            else
            {
                CallManager.DisableMenu(true);
            }

            List<MenuItem> presenceList = Welsarex.Satelite.Proxy.PresenceListGet();
            if (presenceList != null && presenceList.Count > 0)
            {
                Utils.AppQueue(delegate()
                {
                    // The captured list is applied later on the UI queue; a click goes to
                    // Proxy_MenuItemProfile_Click, which sets presence by the item's name.
                    SystemTray.SetPresence(presenceList, Proxy_MenuItemProfile_Click);
                });
            }
        }

        /// <summary>
        /// Login state has changed of the selected output
        /// </summary>
        /// <param name="satelite"></param>
        /// <param name="connState"></param>
        private static void Proxy_OnConnStateChanged(Interfaces.ISatelite satelite, CONN_STATE connState)
        {
            // Only REGISTERED, UNREGISTERED and ERROR change state here; other connection states
            // leave _isLoggedIn and the menu as they were.
            if (connState == CONN_STATE.REGISTERED)
            {
                _isLoggedIn = true;
                
                bool isMenuActive = (Welsarex.Satelite.Proxy.IsSupportsRemoteOffice || Welsarex.Satelite.Proxy.IsSupportsCallForwardAllways || Welsarex.Satelite.Proxy.IsSupportsSimultanRing || Welsarex.Satelite.Proxy.IsSupportsDND);
                CallManager.DisableMenu(false);
            }
            else if (connState == CONN_STATE.UNREGISTERED || connState == CONN_STATE.ERROR)
            {
                _isLoggedIn = false;               
                CallManager.DisableMenu(true);
            }
        }

        private static void Proxy_OnVideoShow(ISatelite sender, bool isShow)
        {
        }

        /// <summary>
        /// Profile image or availability hase been changed outside
        /// </summary>
        /// <param name="image"></param>
        /// <param name="lyncPresence"></param>
        /// <param name="propagateToLync"></param>
        private static void Proxy_OnProfileChanged(Interfaces.ISatelite sender, BitmapImage image, AVAILABILITY lyncPresence, bool propagateToLync)
        {
            // Converts by enum name, so AVAILABILITY names must match ContactAvailability names;
            // Enum.Parse throws ArgumentException for a name with no match. UNKNOWN and changes
            // not meant for Lync are skipped.
            if (propagateToLync && lyncPresence != AVAILABILITY.UNKNOWN)
            {
                LyncComManager.SetPresence((ContactAvailability)Enum.Parse(typeof(ContactAvailability), lyncPresence.ToString()), true);
            }
        }

        private static void Proxy_OnReceivedMenuItem(string pUri, string header, ISatelite satelite)
        {
            // Each received entry becomes a tray link, added on the UI queue, whose click is
            // handled by WinMenu_ToolStripMenuItemLink_Click.
            Utils.AppQueue(delegate() { SystemTray.AddLink(header, pUri, WinMenu_ToolStripMenuItemLink_Click); });
        }

        #region WinMenu
        /// <summary>
        /// User has clicked on a menu item that should change the CTI output
        /// </summary>
        static void WinMenu_ToolStripMenuItemOutput_Click(object sender, EventArgs e)
        {
            // The chosen satellite travels in the item's Tag; besides switching output, its ID is
            // saved so the next Load restores the same output.
            System.Windows.Forms.ToolStripItem item = sender as System.Windows.Forms.ToolStripItem;
            if (item == null) return;

            ISatelite satelite = item.Tag as ISatelite;
            if (satelite != null)
            {
                Welsarex.Satelite.Proxy.OutputSet(satelite.ID);
                UcatlSettings.Instance.OutputId = satelite.ID;
                UcatlSettings.Instance.Save();
            }
        }
        #endregion        

        /// <summary>
        /// An exit requested by the proxy follows the same OnShutdown path as the tray Exit item.
        /// </summary>
        private static void Proxy_OnApplicationExit()
        {
            if (OnShutdown != null)
            {
                OnShutdown();
            }
        }

        #region Message Pipe
        private delegate void ReceiveCmdDataHandler(Cmd code, SortedList<string, string> data);

        private static void MessagePipeHelper_OnReceiveCmdData(Cmd code, SortedList<string, string> data)
        {
            // Each pipe command is handed to a thread-pool thread, so the pipe's receive path does
            // not wait for dialing, call control or log requests.
            new ReceiveCmdDataHandler(beginMessagePipeHelper_OnReceiveCmdData).BeginInvoke(code, data, null, null);
        }

        private static void beginMessagePipeHelper_OnReceiveCmdData(Cmd code, SortedList<string, string> data)
        {
            switch (code)
            {
                case Prilefen.MsgPipe.Cmd.Version:
                    // Module entries map deskphone to "2" for CTI satellites and softphone to "1"
                    // for the others; the reply is sent from a separate thread.
                    SortedList<string, string> modules = new SortedList<string, string>();

                    foreach (Interfaces.ISatelite sat in Welsarex.Satelite.Proxy.GetSatelites())
                    {
                        if (sat.IsCTI)
                            modules.Add("deskphone", "2");
                        else
                            modules.Add("softphone", "1");
                    }

                    new System.Threading.Thread(delegate()
                    {
                        Helper.StateSendVersion("communicator", modules);
                    }).Start();
                    break;
                case Prilefen.MsgPipe.Cmd.Dial:
                    string openMode = string.Empty;
                    string useremail = string.Empty;
                    string telNumber = string.Empty;
                    // For dial requests, the values are mode markers and the keys are the contact
                    // URIs. The first matching marker in this order wins: Ask, WorkPhone,
                    // HomePhone, MobilePhone, OpenOnly, then a plain "number" key, then a key
                    // holding a "callto:" address.
                    if (data.ContainsValue("Ask"))
                    {
                        // The URI is the key whose value is Ask; its '<' characters are stripped
                        // before the contact lookup, and the dialog gets the work, home and mobile
                        // numbers the endpoints carry, empty where none exist. Labels are compared
                        // after lower-casing, so WorkPhone and workphone match alike.
                        useremail = data.Keys[data.IndexOfValue("Ask")];
                        // remove <
                        LyncComManager.ConvContact conv = LyncComManager.GetContactEndPoints(useremail.Replace("<",""));
                        string work = string.Empty;
                        string home = string.Empty;
                        string mobile = string.Empty;
                        foreach (LyncComManager.ConvContactEndpoint endpoint in conv.ContactEndpointList)
                        {
                            if (endpoint.Label.ToLower() == "workphone")
                                work = endpoint.Number;
                            else if (endpoint.Label.ToLower() == "homephone")
                                home = endpoint.Number;
                            else if (endpoint.Label.ToLower() == "mobilephone")
                                mobile = endpoint.Number;
                        }
                        CallManager.ShowAskDial(useremail, work, home, mobile);
                    }
                    else if (data.ContainsValue("WorkPhone"))
                    {
                        // When the contact has no number of that kind, the number is cut out of a
                        // tel URI: e.g. key "<tel:+100200;phone-context=x>" loses "<tel:" and is
                        // cut at the first semicolon, giving "+100200". Without a semicolon
                        // telNumber stays empty and that empty value is passed to CallInitiate.
                        useremail = data.Keys[data.IndexOfValue("WorkPhone")];
                        openMode = "WorkPhone";
                        // remove <
                        telNumber = LyncComManager.GetContactEndPoint(useremail.Replace("<", ""), openMode);
                        if (string.IsNullOrEmpty(telNumber))
                        {
                            string telValue = useremail.Replace("<tel:", "");
                            int idx = telValue.IndexOf(";");
                            if (idx >= 0)
                                telNumber = telValue.Substring(0, idx);
                        }
                        CallManager.CallInitiate(telNumber);
                    }
                    else if (data.ContainsValue("HomePhone"))
                    {
                        // Same contact lookup and tel-URI fallback as the work-phone branch, for
                        // the home number.
                        useremail = data.Keys[data.IndexOfValue("HomePhone")];
                        openMode = "HomePhone";
                        // remove <
                        telNumber = LyncComManager.GetContactEndPoint(useremail.Replace("<", ""), openMode);
                        if (string.IsNullOrEmpty(telNumber))
                        {
                            string telValue = useremail.Replace("<tel:", "");
                            int idx = telValue.IndexOf(";");
                            if (idx >= 0)
                                telNumber = telValue.Substring(0, idx);
                        }
                        CallManager.CallInitiate(telNumber);
                    }
                    else if (data.ContainsValue("MobilePhone"))
                    {
                        // Same contact lookup and tel-URI fallback as the work-phone branch, for
                        // the mobile number.
                        useremail = data.Keys[data.IndexOfValue("MobilePhone")];
                        openMode = "MobilePhone";
                        // remove <
                        telNumber = LyncComManager.GetContactEndPoint(useremail.Replace("<", ""), openMode);
                        if (string.IsNullOrEmpty(telNumber))
                        {
                            string telValue = useremail.Replace("<tel:", "");
                            int idx = telValue.IndexOf(";");
                            if (idx >= 0)
                                telNumber = telValue.Substring(0, idx);
                        }
                        CallManager.CallInitiate(telNumber);
                    }
                    else if (data.ContainsValue("OpenOnly"))
                    {
                        // Opens a conversation with the contact instead of dialing a number.
                        useremail = data.Keys[data.IndexOfValue("OpenOnly")];
                        // remove <
                        LyncComManager.BeginCreateCommunication(useremail.Replace("<", ""));
                    }
                    else if (data.ContainsKey("number"))
                    {
                        // A plain number key is dialed as given; an empty value is ignored.
                        telNumber = data["number"];
                        if (!string.IsNullOrEmpty(telNumber))
                        {
                            CallManager.CallInitiate(telNumber);
                        }
                    }
                    else if ((useremail = data.Keys.FirstOrDefault(k => k.ToLower().Contains("callto:"))) != null)
                    {
                        telNumber = useremail.Replace("callto:", "").Trim();
                        if (!string.IsNullOrEmpty(telNumber))
                        {
                            CallManager.CallInitiate(telNumber);
                        }
                    }
                    break;
                case Prilefen.MsgPipe.Cmd.Hangup:
                    // Without a uuid key, an empty call id is passed to the release request.
                    string callId = string.Empty;
                    if (data.ContainsKey("uuid"))
                        callId = data["uuid"];

                    Welsarex.Satelite.Proxy.BeginCallReleaseInAllSatelites(callId);
                    break;
                case Prilefen.MsgPipe.Cmd.CallHold:
                    // Hold is requested only for a value that parses as true; a missing or
                    // unparsable value resumes the call through BeginCallTalkInAllSatelites.
                    bool callHold = false;
                    if (data.ContainsKey("value"))
                        bool.TryParse(data["value"], out callHold);

                    string cId = string.Empty;
                    if (data.ContainsKey("uuid"))
                        cId = data["uuid"];

                    if (callHold)
                    {
                        Welsarex.Satelite.Proxy.BeginCallHoldInAllSatelites(cId);
                    }
                    else
                    {
                        Welsarex.Satelite.Proxy.BeginCallTalkInAllSatelites(cId);
                    }
                    break;

                case Prilefen.MsgPipe.Cmd.SetCallIvrRedirection:
                    // Forwards the call named by uuid to destnumber; absent keys are passed as
                    // empty strings.
                    string uuidId = string.Empty;
                    if (data.ContainsKey("uuid"))
                        uuidId = data["uuid"];

                    string destNumber = string.Empty;
                    if (data.ContainsKey("destnumber"))
                        destNumber = data["destnumber"];

                    Welsarex.Satelite.Proxy.BeginCallForwardInAllSatelites(uuidId, destNumber);
                    break;

                case Prilefen.MsgPipe.Cmd.CallLogGet:
                    string requestId = string.Empty; // not used
                    if (data.ContainsKey("requestid"))
                        requestId = data["requestid"];

                    // Numeric and boolean fields fall back to 0 or false when missing or
                    // unparsable, e.g. startindex "abc" gives 0; dates and log type are passed on
                    // as raw strings.
                    int startIndex = 0;
                    if (data.ContainsKey("startindex"))
                        int.TryParse(data["startindex"], out startIndex);

                    int count = 0;
                    if (data.ContainsKey("count"))
                        int.TryParse(data["count"], out count);

                    string sdate = string.Empty;
                    if (data.ContainsKey("startdate"))
                        sdate = data["startdate"];

                    string edate = string.Empty;
                    if (data.ContainsKey("enddate"))
                        edate = data["enddate"];

                    bool isEnhanced = false;
                    if (data.ContainsKey("isenhanced"))
                        bool.TryParse(data["isenhanced"], out isEnhanced);

                    bool isCTI = false;
                    if (data.ContainsKey("iscti"))
                        bool.TryParse(data["iscti"], out isCTI);

                    string logType = string.Empty;
                    if (data.ContainsKey("logtype"))
                        logType = data["logtype"];

                    Welsarex.Satelite.Proxy.GetCallLog(startIndex, count, sdate, edate, logType, isEnhanced, isCTI);
                    break;
                case Cmd.SetLanguage:
                    // Replies with the current language code from a separate thread.
                    new System.Threading.Thread(delegate()
                    {
                        Helper.SendApplicationLanguage(LangManager.LangCode);
                    }).Start();
                    break;
            }
        }

        #endregion

        #region Voicemail handling

        /// <summary>
        /// Holds the voicemail state from the last notification handled here.
        /// </summary>
        public static bool HasVoicemail;

        private static void CallManager_OnVoiceMailReceived(object sender, VoicemailEventArgs e)
        {
            // An unknown count counts as waiting voicemail: MessageCount null gives true with the
            // generic text, 3 gives true with "3 unread messages.", and 0 gives false and removes
            // the popup further down.
            HasVoicemail = !e.MessageCount.HasValue || (e.MessageCount.Value != 0);
            String message = e.MessageCount.HasValue ?
                String.Format(LangManager.GetValue("LABEL_VM_UNREAD_MESSAGES_COUNT", "{0} unread messages."), e.MessageCount.Value) :
                LangManager.GetValue("LABEL_VM_UNREAD_MESSAGES", "You have unread messages.");

            if (HasVoicemail)
            {
                Msg_Helper.AddMessage(PopupMessageType.std_voice_mail, LangManager.GetValue("LABEL_VM", "Voicemail"), message, null);
            }
            // The tray icon is updated through the UI queue, while the call window, when it
            // exists, is updated directly on this thread.
            Utils.AppQueue(() => SystemTray.ShowVoicemail(HasVoicemail));
            CallManager.CallWindow?.UpdateVoicemail(HasVoicemail);

            if (e.MessageCount.HasValue)
            {
                if (e.MessageCount.Value == 0)
                {
                    Msg_Helper.DelMessage(PopupMessageType.std_voice_mail);
                }
            }

            if (e.NewMessageCount.HasValue)
            {
                int newMessages = e.NewMessageCount.Value;
            }
        }

        /// <summary>
        /// Passed to the proxy in Load as the voicemail callback, and callable directly to start
        /// voice messaging.
        /// </summary>
        public static void GotoVoicemail()
        {
            Proxy.BeginCallVoiceMessaging();
        }

        private static void Proxy_MenuItemProfile_Click(object sender, EventArgs e)
        {
            // The presence menu item's Name carries the presence value to set; senders that are
            // not menu items are ignored.
            System.Windows.Forms.ToolStripItem item = sender as System.Windows.Forms.ToolStripItem;
            if (item != null)
            {
                Welsarex.Satelite.Proxy.PresenceSet(item.Name);
            }
        }

        #endregion
    }
}
