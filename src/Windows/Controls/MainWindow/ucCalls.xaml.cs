/*
 * Shows the call list, conference and video buttons, a voicemail button, an audio settings popup
 * and a dialpad, and keeps them in step with the static CallManager and Proxy. On Loaded it
 * subscribes to call, output and voicemail events, starts a one-second video status timer and
 * reads the current call state once through SetData. Unloaded removes the same handlers and stops
 * the timer. Handlers may run off the UI thread, so they pass their control updates to
 * Utils.Queue. SetData stores the calls and conference state that UpdateImgConf,
 * UpdateConferenceButtons and the click handlers read later.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welsarex.Lync.CI.Manager.UserControls;
using Welsarex.Language;
using Welsarex.Satelite;
using System.Collections.Generic;
using System.Linq;
using Welsarex.Lync.CI.Manager.Settings;
using Welsarex.Lync.CI.Manager.DragDrop;
using System.Threading.Tasks;
using Welsarex.ThemeSupport;

namespace Welsarex.Lync.CI.Manager.Windows.Controls.MainWindow {

    /// <summary>
    /// Interaction logic for ucCalls.xaml
    /// </summary>
    public partial class ucCalls : UserControl {

        private delegate void EmptyHandler();
        /// <summary>
        /// Last conference state passed to SetData; it decides which conference buttons show and
        /// whether a click holds or resumes the conference.
        /// </summary>
        private Interfaces.CONF_STATE conferenceState;
        private System.Timers.Timer _videoStateTimer = null;

        /// <summary>
        /// Stays null until the first SetData call; HasCalls and CallsCount treat null as no calls.
        /// </summary>
        private IReadOnlyList<CallObject> calls = null;
        /// <summary>
        /// The single call UpdateImgConf picked for conferencing. It is reset to null whenever
        /// imgConf is hidden, so imgConf_Click then does nothing.
        /// </summary>
        private CallObject callForConference = null;

        private bool showCalls = false;
        private bool showDialpad = false;

        #region Public properties

        /// <summary>
        /// Buttons, ask-dial control and call list are shown or hidden together. SetData also
        /// checks this flag, so the list stays collapsed while it is false, even if calls exist.
        /// </summary>
        public bool ShowCalls {
            get {
                return showCalls;
            }
            set {
                this.showCalls = value;
                Visibility visibility = showCalls ? Visibility.Visible : Visibility.Collapsed;
                buttons.Visibility = visibility;
                controlAskDial.Visibility = visibility;
                callListBox.Visibility = visibility;
            }
        }

        /// <summary>
        /// Unlike UpdateDialpadVisibility, this setter ignores SettingsProperty.ShowKeypad: setting
        /// it to false hides the dialpad even when that setting is true.
        /// </summary>
        public bool ShowDialpad {
            get {
                return showDialpad;
            }
            set {
                this.showDialpad = value;
                Visibility visibility = showDialpad ? Visibility.Visible : Visibility.Collapsed;
                dialpad.Visibility = visibility;
            }
        }
        #endregion Public properties

        #region Initialization & clean up

        /// <summary>
        /// construcor.
        /// </summary>
        public ucCalls() {
            InitializeComponent();

            this.SetupVideoStatusTimer();
            // The toggle is checked when video is off. UpdateButtons and
            // imgVideoState_MouseLeftButtonUp use the same inverted mapping.
            this.imgVideoState.IsChecked = !Proxy.IsEnabledVideo;
        }

        /// <summary>
        /// Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {

            // Clears any status text left from before the control was unloaded.
            SetStatus("");
            imgConfHeld.ToolTip = LangManager.GetValue("TOOLTIP_CONFHELD", "Conference Hold / Talk");
            imgConfHangup.ToolTip = LangManager.GetValue("TOOLTIP_CONFHANGUP", "Conference Hangup");
            imgVideoState.ToolTip = LangManager.GetValue("TOOLTIP_VIDEOONOFF", "Activate Video Call");
            btnLoudness.ToolTip = LangManager.GetValue("TOOLTIP_DEVICE_SETTINGS", "Device Settings");
            imgVoiceMail.ToolTip = LangManager.GetValue("TOOLTIP_VOICEMAIL", "Voicemail");
            imgConf.ToolTip = LangManager.GetValue("TOOLTIP_CONFERENCE", "Conference");

            // Conference buttons start hidden and unchecked; UpdateConferenceButtons shows them
            // once SetData has supplied a conference state.
            this.imgConfHeld.Visibility = Visibility.Collapsed;
            this.imgConfHeld.IsChecked = false;
            this.imgConfHangup.Visibility = Visibility.Collapsed;
            this.imgConfHangup.IsChecked = false;

            // A null output, or a null IsSupportsCallVideo, counts as no video support.
            // UpdateButtons later sets this visibility again from Proxy.IsSupportsCallVideo.
            if (Proxy.GetOutput()?.IsSupportsCallVideo ?? false) {
                this.imgVideoState.Visibility = Visibility.Visible;
            } else {
                this.imgVideoState.Visibility = Visibility.Collapsed;
            }

            // Handlers on CallManager and Proxy are subscribed, and the video status timer started,
            // on Loaded and removed or stopped in UserControl_Unloaded. Keep the two lists in sync
            // so an unloaded control is not updated or kept referenced.
            Proxy.OnCallNewFromHistory       += Proxy_OnCallNewFromHistory;
            CallManager.CallsStateChanged    += CallManager_CallCollectionChanged;
            Proxy.OnOutputChanged            += Proxy_OnOutputChanged;
            CallManager.OnVoiceMailReceived  += CallManager_OnVoiceMailReceived;
            this._videoStateTimer.Start();

            // The event only reports changes, so the current state is pulled once here. SetData
            // does not read the direction argument.
            this.SetData(CallManager.State.Calls, CallManager.State.ConferenceState, Interfaces.DIRECTION.UNDEFINED);

            this.UpdateButtons();
        }

        /// <summary>
        /// A new voicemail refreshes every button, including the voicemail toggle's checked state.
        /// </summary>
        private void CallManager_OnVoiceMailReceived(object sender, Interfaces.VoicemailEventArgs e) {
            UpdateButtons();
        }

        private void Proxy_OnCallNewFromHistory(object sender, Interfaces.CallNewFromHistoryArgs e) {
            // The redial button reads GetLastDialedNumber, so a number called from history becomes
            // the redial target. The settings are saved at once.
            UcatlSettings.Instance.AddDialedNumber(e.Number);
            UcatlSettings.Instance.Save();
        }

        /// <summary>
        /// Unloaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e) {
            // Must mirror the subscriptions made in UserControl_Loaded. A handler left attached to
            // the static CallManager or Proxy keeps this control referenced and updating after it
            // is unloaded.
            Proxy.OnCallNewFromHistory      -= Proxy_OnCallNewFromHistory;
            CallManager.CallsStateChanged   -= CallManager_CallCollectionChanged;
            Proxy.OnOutputChanged           -= Proxy_OnOutputChanged;
            CallManager.OnVoiceMailReceived -= CallManager_OnVoiceMailReceived;
            // The timer is only stopped, not disposed, so UserControl_Loaded can start it again
            // when the control is reloaded.
            this._videoStateTimer.Stop();
        }

        private void UpdateButtons() {
            // Runs through Utils.Queue because callers include event handlers such as
            // OnOutputChanged and OnVoiceMailReceived.
            Utils.Queue(this, () => {
                imgVideoState.IsChecked = !Proxy.IsEnabledVideo;
                imgVideoState.Visibility = Proxy.IsSupportsCallVideo ? Visibility.Visible : Visibility.Collapsed;

                imgVoiceMail.IsChecked = CoreManager.HasVoicemail;
                // Voicemail is shown on the OTSP platform regardless of proxy support; on other
                // platforms it needs Proxy.VoicemailCallIsSupported.
                imgVoiceMail.Visibility = (Interfaces.Properties.PlatformType == Interfaces.PlatformType.OTSP || Proxy.VoicemailCallIsSupported()) ? Visibility.Visible : Visibility.Collapsed;
                btnLoudness.Visibility = Proxy.IsSupportsAudioSettings ? Visibility.Visible : Visibility.Collapsed;
            });

        }


        #endregion Initialization & clean up

        #region Public methods

        /// <summary>
        /// Whether there are calls.
        /// </summary>
        public bool HasCalls() {
            return calls == null ? false : calls.Count > 0;
        }

        public int CallsCount() {
            if (calls == null) {
                return 0;
            } else {
                return calls.Count;
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Interval is 1000 ms. System.Timers.Timer raises Elapsed on a thread-pool thread, so the
        /// handler must not touch controls directly.
        /// </summary>
        private void SetupVideoStatusTimer() {
            this._videoStateTimer = new System.Timers.Timer();
            this._videoStateTimer.Interval = 1000;
            this._videoStateTimer.Elapsed += this._videoStateTimer_Elapsed;
            this._videoStateTimer.Start();
        }

        /// <summary>
        /// While video is enabled, each tick clears the status and then sets a message for the
        /// UNDEFINED and DISABLED video connection states. Any other state leaves the status empty.
        /// Because SetStatus also queues, the clear and the message run in that order.
        /// </summary>
        private void _videoStateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
            if (Proxy.IsEnabledVideo == true) {

                Utils.Queue(this, () => {
                    // Show any errors ...
                    this.SetStatus("");
                    switch (Proxy.VideoConnection()) {
                        case Interfaces.VideoConnection.VIDEO_CONNECTION_UNDEFINED:
                            this.SetStatus("No video; call held on other side?");
                            break;
                        case Interfaces.VideoConnection.VIDEO_CONNECTION_DISABLED:
                            this.SetStatus("No video; maybe disabled on other side?");
                            break;
                    }
                });
            }
            else {
                Utils.Queue(this, () => {
                    this.SetStatus("");
                });
            }
        }

        internal void UpdateDialpadVisibility() {
            // Combines the local flag with the keypad setting. For example, ShowDialpad false with
            // ShowKeypad true still shows the dialpad.
            bool showDialpad = this.showDialpad || SettingsProperty.Instance.ShowKeypad;
            dialpad.Visibility = showDialpad ? Visibility.Visible : Visibility.Collapsed;
        }


        /// <summary>
        /// Safe to call from any thread because the update is queued. Null, empty or
        /// whitespace-only text collapses the status box.
        /// </summary>
        private void SetStatus(string newStatus) {
            Utils.Queue(this, () => {
                txtStatus.Text = newStatus;
                txtStatus.Visibility = !string.IsNullOrWhiteSpace(newStatus) ? Visibility.Visible : Visibility.Collapsed;
            });
        }


        /// <summary>
        /// side-thread
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CallManager_CallCollectionChanged(object sender, CallsStateChangedArgs e) {
            // The handler runs on a side thread, so SetData is queued instead of called directly.
            Utils.Queue(this, () => {
                SetData(e.Calls, e.ConferenceState, e.Direction);
            });
        }

        /// <summary>
        /// Caller must pass a non-null collection, because its Count is read below.
        /// </summary>
        private void SetData(System.Collections.ObjectModel.ObservableCollection<CallObject> callCollection, Interfaces.CONF_STATE conferenceState, Interfaces.DIRECTION direction) {
            this.calls = callCollection;
            this.conferenceState = conferenceState;

            // ItemsSource is assigned only while it is null, so the list box stays bound to the
            // first collection it receives.
            if (callListBox.ItemsSource == null) {
                callListBox.ItemsSource = callCollection;
            }

            if (callCollection.Count > 0 && this.ShowCalls == true) {
                callListBox.Visibility = Visibility.Visible;
            } else {
                callListBox.Visibility = Visibility.Collapsed;
            }

            this.UpdateConferenceButtons();
            this.UpdateVideoWindow();

            // With no calls left, the call window is hidden if CallWinClose is set or the keypad
            // is not shown. For example, CallWinClose false with ShowKeypad true keeps the window
            // open.
            if (this.calls.Count == 0) {
                if (SettingsProperty.Instance.CallWinClose == true || SettingsProperty.Instance.ShowKeypad == false) {
                    CallManager.CallWindow?.DontShow();
                }
            }
        }



        #endregion Internal methods

        #region Controls methods

        internal void FocusDialpad() {
            this.dialpad.Focus();
        }

        /// <summary>
        /// Return ucAskDial, when UserControl is readyed to initialize.
        /// </summary>
        public ucAskDial AskDial {
            get {
                return this.controlAskDial;
            }
        }

        internal void UpdateAskDialVisibility(bool isShowAskDial) {
            controlAskDial.Visibility = isShowAskDial ? Visibility.Visible : Visibility.Collapsed;
        }

        public void UpdateConferenceButtons() {
            // Waits 100 ms on a pool thread before queuing the update. The buttons then reflect
            // the calls and conferenceState current at that moment, not at the time of the call.
            Task.Run(async () => {
                await Task.Delay(100).ConfigureAwait(false);
                Utils.Queue(this, () => {
                    UpdateImgConf();

                    // Without group call support both buttons hide. CONF shows them with Held
                    // unchecked, CONFHELD shows them with Held checked, and any other state hides
                    // and unchecks them.
                    if (Proxy.GetOutput()?.IsSupportsCallGroup != true) {
                        imgConfHeld.Visibility   = Visibility.Collapsed;
                        imgConfHangup.Visibility = Visibility.Collapsed;
                    } else if (this.conferenceState == Interfaces.CONF_STATE.CONF) {
                        imgConfHeld.Visibility   = Visibility.Visible;
                        imgConfHeld.IsChecked    = false;
                        imgConfHangup.Visibility = Visibility.Visible;
                    } else if (this.conferenceState == Interfaces.CONF_STATE.CONFHELD) {
                        imgConfHeld.Visibility   = Visibility.Visible;
                        imgConfHeld.IsChecked    = true;
                        imgConfHangup.Visibility = Visibility.Visible;
                    } else {
                        imgConfHeld.Visibility   = Visibility.Collapsed;
                        imgConfHeld.IsChecked    = false;
                        imgConfHangup.Visibility = Visibility.Collapsed;
                    }
                });
            });
        }

        private void UpdateImgConf() {
            // The button and its target call are reset first, so each early return leaves imgConf
            // hidden and callForConference null.
            imgConf.Visibility = Visibility.Collapsed;
            this.callForConference = null;
            if (Proxy.GetOutput()?.IsSupportsCallConference != true) {
                return;
            }
            if (this.calls == null) {
                return;
            }

            // Fake calls are excluded from both counts.
            if (this.calls.Where(c => c.Fake == false).Count() < 2) {
                return;
            }

            var idleCalls = this.calls.Where(c => (c.CurrentCallState == Interfaces.CallSession.CallState.IDLE) && !c.InConference() && c.Fake == false);
            // Exactly one idle candidate is required. For example, three real calls with one IDLE
            // and not in a conference show the button for that call; two idle candidates keep it
            // hidden.
            if (idleCalls.Count() == 1) {
                imgConf.Visibility = Visibility.Visible;
                this.callForConference = idleCalls.First();
            }
        }

        /// <summary>
        /// OnOutputChanged
        /// </summary>
        /// <param name="sender"></param>
        private void Proxy_OnOutputChanged(Interfaces.ISatelite sender) {
            this.UpdateButtons();
        }

        /// <summary>
        /// Conferencestate-button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgConfState_MouseLeftButtonUp(object sender, RoutedEventArgs e) {
            // In any state other than CONF or CONFHELD the click does nothing.
            if (this.conferenceState == Interfaces.CONF_STATE.CONF) {
                Proxy.BeginConferenceHold();
            } else if (this.conferenceState == Interfaces.CONF_STATE.CONFHELD) {
                Proxy.BeginConferenceTalk();
            }
        }

        /// <summary>
        /// Conferencehangup-button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgConfHangup_MouseLeftButtonUp(object sender, RoutedEventArgs e) {
            Proxy.BeginConferenceHangup();
        }

        private void imgVideoState_MouseLeftButtonUp(object sender, RoutedEventArgs eventArgs) {
            // Flips video, saves it as the stored preference, then sets the toggle's inverted
            // checked state and notifies CallManager.
            Proxy.IsEnabledVideo = !Proxy.IsEnabledVideo;

            UcatlSettings.Instance.IsEnabledVideo = Proxy.IsEnabledVideo;
            UcatlSettings.Instance.Save();

            this.imgVideoState.IsChecked = !Proxy.IsEnabledVideo;

            this.UpdateVideoWindow();
            CallManager.CallVideoToggle();
        }

        private void imgVoiceMail_Click(object sender, RoutedEventArgs e) {
            CoreManager.GotoVoicemail();
        }

        public void UpdateVoicemail(bool hasVoicemail) {
            Utils.Queue(this, () => {
                this.imgVoiceMail.IsChecked = hasVoicemail;
            });
        }

        private void btnLoudness_Click(object sender, RoutedEventArgs e) {
            // Clicks from anything other than a FlatButton are ignored. A click is also dropped
            // while ShouldIgnore is set; audioWindow_Closed calls SetIgnoreDeadline on this
            // button.
            if (!(sender is FlatButton button)) {
                return;
            }

            if (button.ShouldIgnore) {
                return;
            }

            // The button's checked state opens or closes the audio popup.
            button.IsChecked = !button.IsChecked;
            audioWindow.IsOpen = button.IsChecked;
        }

        private void audioWindow_Opened(object sender, EventArgs e) {
            audioSettings.OnOpen();
            // Dragging from this control is turned off while the audio popup is open and turned
            // back on in audioWindow_Closed.
            DragDropHandler.SetIsDragSource(this, false);
        }

        private void audioWindow_Closed(object sender, EventArgs e) {
            audioSettings.OnClose();
            DragDropHandler.SetIsDragSource(this, true);
            btnLoudness.SetIgnoreDeadline();
            // Unchecks the button so the next click opens the popup again.
            btnLoudness.IsChecked = false;
        }

        private void imgConf_Click(object sender, RoutedEventArgs e) {
            this.callForConference?.Conference();
        }

        private void dialpad_Called(object sender, NumberDialedEventArgs e) {
            CallManager.CallInitiate(e.Number);
        }

        private void dialpad_VoicemailRequested(object sender, EventArgs e) {
            CoreManager.GotoVoicemail();
        }

        private void dialpad_Redialed(object sender, EventArgs e) {
            // A null result means no dialed number is stored, so no call is made.
            string number = UcatlSettings.Instance.GetLastDialedNumber();
            if (number != null) {
                CallManager.CallInitiate(number);
            }
        }

        public void UpdateVideoWindow() {

        }

        private void btnMainWindow_Click(object sender, RoutedEventArgs e) {
        }

        #endregion
    }
}
