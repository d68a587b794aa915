/*
 * Holds the per-call state that a WPF call view binds to: a visibility flag for each call-control
 * button, localized tooltip texts, and the remote party's number, name and URI, plus a margin and
 * the held and mute flags. Each value is a dependency property, so bound controls update whenever
 * a setter runs. The only logic is in the IsHeld setter, which swaps the hold button tooltip
 * between the hold and resume texts. The More, Less, Im, hangup and button-group flags start
 * Visible; the remaining button flags start Collapsed until a caller shows them.
 */
using System.Windows;
using Welsarex.Language;
using Welsarex.Log;

namespace Welsarex.Lync.CI.Manager
{
    /// <summary>
    /// As a DependencyObject, each instance belongs to the thread that created it; GetValue and
    /// SetValue from any other thread throw InvalidOperationException, so call-state updates must
    /// be marshaled to that thread's dispatcher.
    /// </summary>
    public class CallProperties : DependencyObject {

        #region IsEnabledCallForward
        /// <summary>
        /// Every property in this class is registered with CallObject, not CallProperties, as its
        /// owner type. Register throws if a name is already registered for that owner, so each name
        /// here must stay unique among all properties registered against CallObject. The metadata
        /// default, here Collapsed, is shared by every instance until a setter gives that instance
        /// a local value.
        /// </summary>
        public static readonly DependencyProperty IsEnabledCallForwardProperty = DependencyProperty.Register("IsEnabledCallForward", typeof(Visibility), typeof(CallObject),

          new UIPropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Holds a Visibility rather than a bool, so a button's Visibility can bind to it without a
        /// converter; Collapsed also removes the button from layout, while Hidden would keep its
        /// space.
        /// </summary>
        public Visibility IsEnabledCallForward
        {
            // The CLR setter only forwards to SetValue; WPF bindings write the dependency property
            // directly, so extra logic placed in a wrapper like this would not run for bound
            // updates.
            set { SetValue(IsEnabledCallForwardProperty, value); }
            get { return (Visibility)GetValue(IsEnabledCallForwardProperty); }
        }
        #endregion

        #region IsEnabledCallHoldOn
        /// <summary>
        /// Defaults to Collapsed like the forward flag, so the hold button stays out of view until
        /// a caller enables it.
        /// </summary>
        public static readonly DependencyProperty IsEnabledCallHoldOnProperty = DependencyProperty.Register("IsEnabledCallHoldOn", typeof(Visibility), typeof(CallObject),
          new UIPropertyMetadata(Visibility.Collapsed));

        public Visibility IsEnabledCallHoldOn
        {
            set { SetValue(IsEnabledCallHoldOnProperty, value); }
            get { return (Visibility)GetValue(IsEnabledCallHoldOnProperty); }
        }
        #endregion

        #region IsEnabledDtmf
        // The visibility of the Dtmf button
        // by default not visible
        // will be set to visible if a call is connected and Dtmf is allowed

        public static readonly DependencyProperty IsEnabledDtmfProperty = DependencyProperty.Register("IsEnabledDtmf", typeof(Visibility), typeof(CallObject),
          new UIPropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// The getter unboxes with a cast; SetValue rejects values that are not of the registered
        /// Visibility type, so only a Visibility can be stored and the cast cannot fail.
        /// </summary>
        public Visibility IsEnabledDtmf
        {
            set { SetValue(IsEnabledDtmfProperty, value); }
            get { return (Visibility)GetValue(IsEnabledDtmfProperty); }
        }
        #endregion
        #region IsEnabledAudioSettings
        
        /// <summary>
        /// Unlike the More, Less and Im flags, this one starts Collapsed, so the audio settings
        /// button appears only after a caller assigns Visible.
        /// </summary>
        public static readonly DependencyProperty IsEnabledAudioSettingsProperty = DependencyProperty.Register("IsEnabledAudioSettings", typeof(Visibility), typeof(CallObject),
          new UIPropertyMetadata(Visibility.Collapsed));

        public Visibility IsEnabledAudioSettings
        {
            set { SetValue(IsEnabledAudioSettingsProperty, value); }
            get { return (Visibility)GetValue(IsEnabledAudioSettingsProperty); }
        }
        #endregion
        #region IsEnabledMute

        /// <summary>
        /// Mute button visibility only; the mute state itself is held in IsMute, and no code here
        /// links the two, so hiding the button leaves IsMute unchanged.
        /// </summary>
        public static readonly DependencyProperty IsEnabledMuteProperty = DependencyProperty.Register("IsEnabledMute", typeof(Visibility), typeof(CallObject),
          new UIPropertyMetadata(Visibility.Collapsed));

        public Visibility IsEnabledMute
        {
            set { SetValue(IsEnabledMuteProperty, value); }
            get { return (Visibility)GetValue(IsEnabledMuteProperty); }
        }
        #endregion

        #region IsEnabledCallAccept
        // The visibility of the Call Accept button
        // by default not visible
        // will be set to visible if a call is incoming

        public static readonly DependencyProperty IsEnabledCallAcceptProperty = DependencyProperty.Register("IsEnabledCallAccept", typeof(Visibility), typeof(CallObject),
          new UIPropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Nothing in this class resets the accept flag, so once a caller shows it for an incoming
        /// call, the caller must also collapse it again.
        /// </summary>
        public Visibility IsEnabledCallAccept
        {
            set { SetValue(IsEnabledCallAcceptProperty, value); }
            get { return (Visibility)GetValue(IsEnabledCallAcceptProperty); }
        }
        #endregion

        #region IsEnabledHangupAndStartIm
        // The visibility of the Hangup And Start Im button
        // by default not visible
        // will be set to visible if a callis incoming

        public static readonly DependencyProperty IsEnabledHangupAndStartImProperty = DependencyProperty.Register("IsEnabledHangupAndStartIm", typeof(Visibility), typeof(CallObject),
          new UIPropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Pairs with ToolTipStartIm, whose default text describes rejecting the call and opening
        /// an IM conversation.
        /// </summary>
        public Visibility IsEnabledHangupAndStartIm
        {
            set { SetValue(IsEnabledHangupAndStartImProperty, value); }
            get { return (Visibility)GetValue(IsEnabledHangupAndStartImProperty); }
        }
        #endregion

        #region IsEnabledCallRedirect
        // The visibility of the Call Redirect button
        // by default not visible
        // will be set to visible if a call is incoming

        public static readonly DependencyProperty IsEnabledCallRedirectProperty = DependencyProperty.Register("IsEnabledCallRedirect", typeof(Visibility), typeof(CallObject),
          new UIPropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Kept separate from IsEnabledCallForward; each of the two buttons has its own flag and
        /// its own tooltip property, so showing one does not show the other.
        /// </summary>
        public Visibility IsEnabledCallRedirect
        {
            set { SetValue(IsEnabledCallRedirectProperty, value); }
            get { return (Visibility)GetValue(IsEnabledCallRedirectProperty); }
        }
        #endregion

        #region IsEnabledCallHangup
        // The visibility of the Call Hangup button
        // by default visible

        public static readonly DependencyProperty IsEnabledCallHangupProperty = DependencyProperty.Register("IsEnabledCallHangup", typeof(Visibility), typeof(CallObject),
          new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// One of the flags that start Visible; assigning Collapsed stores a local value, and
        /// ClearValue on the property would return it to this Visible default.
        /// </summary>
        public Visibility IsEnabledCallHangup
        {
            set { SetValue(IsEnabledCallHangupProperty, value); }
            get { return (Visibility)GetValue(IsEnabledCallHangupProperty); }
        }
        #endregion

        #region IsEnabledMore
        // The visibility of the More button
        // by default it is visible

        public static readonly DependencyProperty IsEnabledMoreProperty = DependencyProperty.Register("IsEnabledMore", typeof(Visibility), typeof(CallObject),
          new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// More and Less both start Visible, and this class does not tie them together, so hiding
        /// one leaves the other unchanged.
        /// </summary>
        public Visibility IsEnabledMore
        {
            set { SetValue(IsEnabledMoreProperty, value); }
            get { return (Visibility)GetValue(IsEnabledMoreProperty); }
        }
        #endregion

        #region IsEnabledLess
        // The visibility of the Less button
        // by default it is visible
    
        public static readonly DependencyProperty IsEnabledLessProperty = DependencyProperty.Register("IsEnabledLess", typeof(Visibility), typeof(CallObject),
          new UIPropertyMetadata(Visibility.Visible));

        public Visibility IsEnabledLess
        {
            set { SetValue(IsEnabledLessProperty, value); }
            get { return (Visibility)GetValue(IsEnabledLessProperty); }
        }
        #endregion

        #region IsEnabledIm
        // The visibility of the Im button
        // by default it is visible

        public static readonly DependencyProperty IsEnabledImProperty = DependencyProperty.Register("IsEnabledIm", typeof(Visibility), typeof(CallObject),
          new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Starts Visible, unlike the Hangup-and-start-IM flag, which starts Collapsed.
        /// </summary>
        public Visibility IsEnabledIm
        {
            set { SetValue(IsEnabledImProperty, value); }
            get { return (Visibility)GetValue(IsEnabledImProperty); }
        }
        #endregion

        #region HasButtons
        // The visibility of the Buttons on the right side
        // by default is visible

        public static readonly DependencyProperty HasButtonsProperty = DependencyProperty.Register("HasButtons", typeof(Visibility), typeof(CallObject),
          new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Typed as Visibility despite its name, so one binding can show or hide the right-side
        /// button group; the individual IsEnabled flags keep their own values when it changes.
        /// </summary>
        public Visibility HasButtons
        {
            set { SetValue(HasButtonsProperty, value); }
            get { return (Visibility)GetValue(HasButtonsProperty); }
        }
        #endregion

        #region IsEnabledExtraButtons
        // The visibility of the Buttons that are hiden by an extra button
        // by default is visible

        public static readonly DependencyProperty IsEnabledExtraButtonsProperty = DependencyProperty.Register("IsEnabledExtraButtons", typeof(Visibility), typeof(CallObject),
          new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Changing this flag does not alter the per-button flags; a hidden button stays hidden
        /// even when this is Visible.
        /// </summary>
        public Visibility IsEnabledExtraButtons
        {
            set { SetValue(IsEnabledExtraButtonsProperty, value); }
            get { return (Visibility)GetValue(IsEnabledExtraButtonsProperty); }
        }
        #endregion

        #region ToolTipMore
        // The tooltip of the More button
        //The default is More

        public static readonly DependencyProperty ToolTipMoreProperty = DependencyProperty.Register("ToolTipMore", typeof(string), typeof(CallObject),
          new UIPropertyMetadata(LangManager.GetValue("TOOLTIP_MORE", "More")));

        /// <summary>
        /// LangManager.GetValue runs once, when the static fields are initialized before the type
        /// is first used, and its result becomes the default shared by all instances. A language
        /// switch afterwards does not change that default for existing or new instances unless each
        /// tooltip is assigned again.
        /// </summary>
        public string ToolTipMore
        {
            set { SetValue(ToolTipMoreProperty, value); }
            get { return (string)GetValue(ToolTipMoreProperty); }
        }
        #endregion

        #region ToolTipLess
        // The tooltip of the Less button
        // by default is Less

        public static readonly DependencyProperty ToolTipLessProperty = DependencyProperty.Register("ToolTipLess", typeof(string), typeof(CallObject),
          new UIPropertyMetadata(LangManager.GetValue("TOOLTIP_LESS", "Less")));

        public string ToolTipLess
        {
            set { SetValue(ToolTipLessProperty, value); }
            get { return (string)GetValue(ToolTipLessProperty); }
        }
        #endregion

        #region ToolTipCallAccept
        // The tooltip of the CallAccept button
        // by default is "Accept incoming call"

        public static readonly DependencyProperty ToolTipCallAcceptProperty = DependencyProperty.Register("ToolTipCallAccept", typeof(string), typeof(CallObject),
          new UIPropertyMetadata(LangManager.GetValue("TOOLTIP_CALLACCEPT", "Accept incoming call")));

        /// <summary>
        /// Like every tooltip here, the default is looked up by key through LangManager, with an
        /// English text passed as the second argument.
        /// </summary>
        public string ToolTipCallAccept
        {
            set { SetValue(ToolTipCallAcceptProperty, value); }
            get { return (string)GetValue(ToolTipCallAcceptProperty); }
        }
        #endregion

        #region ToolTipCallRedirect
        // The tooltip of the CallRedirect button
        // by default is "Redirect incoming call"

        public static readonly DependencyProperty ToolTipCallRedirectProperty = DependencyProperty.Register("ToolTipCallRedirect", typeof(string), typeof(CallObject),
          new UIPropertyMetadata(LangManager.GetValue("TOOLTIP_CALLREDIRECT", "Redirect incoming call")));

        public string ToolTipCallRedirect
        {
            set { SetValue(ToolTipCallRedirectProperty, value); }
            get { return (string)GetValue(ToolTipCallRedirectProperty); }
        }
        #endregion

        #region ToolTipStartIm
        // The tooltip of the StartIm button
        //  by default is "Reject call and start IM conversation."

        public static readonly DependencyProperty ToolTipStartImProperty = DependencyProperty.Register("ToolTipStartIm", typeof(string), typeof(CallObject),
          new UIPropertyMetadata(LangManager.GetValue("TOOLTIP_REJECTCALLSTARTIM", "Reject call and start IM conversation.")));

        /// <summary>
        /// The text for the Hangup-and-start-IM button, whose visibility is
        /// IsEnabledHangupAndStartIm.
        /// </summary>
        public string ToolTipStartIm
        {
            set { SetValue(ToolTipStartImProperty, value); }
            get { return (string)GetValue(ToolTipStartImProperty); }
        }
        #endregion

        #region ToolTipCallAcceptVideo
        // The tooltip of the CallAcceptVideo button
        // by default is "Accept incoming call with video"

        public static readonly DependencyProperty ToolTipCallAcceptVideoProperty = DependencyProperty.Register("ToolTipCallAcceptVideo", typeof(string), typeof(CallObject),
          new UIPropertyMetadata(LangManager.GetValue("TOOLTIP_CALLACCEPTVIDEO", "Accept incoming call with video")));

        /// <summary>
        /// This class has no visibility flag for a video accept button, so only the tooltip text is
        /// held here.
        /// </summary>
        public string ToolTipCallAcceptVideo
        {
            set { SetValue(ToolTipCallAcceptVideoProperty, value); }
            get { return (string)GetValue(ToolTipCallAcceptVideoProperty); }
        }
        #endregion

        #region ToolTipCallHangup
        // The tooltip of the ToolTipCallHangup button
        // by default it is "Hangup current call"

        public static readonly DependencyProperty ToolTipCallHangupProperty = DependencyProperty.Register("ToolTipCallHangup", typeof(string), typeof(CallObject),
          new UIPropertyMetadata(LangManager.GetValue("TOOLTIP_CALLHANGUP", "Hangup current call")));

        public string ToolTipCallHangup
        {
            set { SetValue(ToolTipCallHangupProperty, value); }
            get { return (string)GetValue(ToolTipCallHangupProperty); }
        }
        #endregion

        #region ToolTipCallHoldOn
        // The tooltip of the CallHold button
        // by default it is hold call 

        public static readonly DependencyProperty ToolTipCallHoldOnProperty = DependencyProperty.Register("ToolTipCallHoldOn", typeof(string), typeof(CallObject),
          new UIPropertyMetadata(LangManager.GetValue("TOOLTIP_CALLHOLD", "Hold Call")));

        /// <summary>
        /// The IsHeld setter also writes this property, replacing it with the resume or hold text.
        /// A value assigned here directly lasts only until IsHeld is next set through its CLR
        /// setter.
        /// </summary>
        public string ToolTipCallHoldOn
        {
            set { SetValue(ToolTipCallHoldOnProperty, value); }
            get { return (string)GetValue(ToolTipCallHoldOnProperty); }
        }
        #endregion

        #region ToolTipCallForward
        // The tooltip of the CallForward button

        public static readonly DependencyProperty ToolTipCallForwardProperty = DependencyProperty.Register("ToolTipCallForward", typeof(string), typeof(CallObject),
          new UIPropertyMetadata(LangManager.GetValue("TOOLTIP_CALLTRANSFER", "Transfer current call")));

        public string ToolTipCallForward
        {
            set { SetValue(ToolTipCallForwardProperty, value); }
            get { return (string)GetValue(ToolTipCallForwardProperty); }
        }
        #endregion

        #region ToolTipCallConference
        // The tooltip of the CallConference button

        public static readonly DependencyProperty ToolTipCallConferenceProperty = DependencyProperty.Register("ToolTipCallConference", typeof(string), typeof(CallObject),
          new UIPropertyMetadata(LangManager.GetValue("TOOLTIP_CALLCONFERENCE", "Create conference with open call")));

        /// <summary>
        /// Like the video and accept-video tooltips, this one has no matching visibility flag in
        /// this class.
        /// </summary>
        public string ToolTipCallConference
        {
            set { SetValue(ToolTipCallConferenceProperty, value); }
            get { return (string)GetValue(ToolTipCallConferenceProperty); }
        }
        #endregion

        #region ToolTipCallMute
        // The tooltip of the Mic on / off button

        public static readonly DependencyProperty ToolTipCallMuteProperty = DependencyProperty.Register("ToolTipCallMute", typeof(string), typeof(CallObject),
          new UIPropertyMetadata(LangManager.GetValue("TOOLTIP_CALMUTE", "Mute / Unmute current call")));

        /// <summary>
        /// Does not change with IsMute; one text covers both states, unlike the hold tooltip, which
        /// follows IsHeld.
        /// </summary>
        public string ToolTipCallMute
        {
            set { SetValue(ToolTipCallMuteProperty, value); }
            get { return (string)GetValue(ToolTipCallMuteProperty); }
        }
        #endregion

        #region ToolTipIm
        // The tooltip of the Im button

        public static readonly DependencyProperty ToolTipImProperty = DependencyProperty.Register("ToolTipIm", typeof(string), typeof(CallObject),
          new UIPropertyMetadata(LangManager.GetValue("TOOLTIP_CALIM", "Start IM conversation.")));

        public string ToolTipIm
        {
            set { SetValue(ToolTipImProperty, value); }
            get { return (string)GetValue(ToolTipImProperty); }
        }
        #endregion
        #region ToolTipAudioSettings
        // The tooltip of the AudioSettings button

        public static readonly DependencyProperty ToolTipAudioSettingsProperty = DependencyProperty.Register("ToolTipAudioSettings", typeof(string), typeof(CallObject),
          new UIPropertyMetadata(LangManager.GetValue("TOOLTIP_AUDIOOPEN", "Open audio settings")));

        /// <summary>
        /// The text for the button whose visibility is IsEnabledAudioSettings.
        /// </summary>
        public string ToolTipAudioSettings
        {
            set { SetValue(ToolTipAudioSettingsProperty, value); }
            get { return (string)GetValue(ToolTipAudioSettingsProperty); }
        }
        #endregion
        #region ToolTipVideo
        // The tooltip of the Video button

        public static readonly DependencyProperty ToolTipVideoProperty = DependencyProperty.Register("ToolTipVideo", typeof(string), typeof(CallObject),
          new UIPropertyMetadata(LangManager.GetValue("TOOLTIP_CALLADDVIDEO", "Add / Remove video")));

        public string ToolTipVideo
        {
            set { SetValue(ToolTipVideoProperty, value); }
            get { return (string)GetValue(ToolTipVideoProperty); }
        }
        #endregion

        #region ToolTipDtmf
        // The tooltip of the Dtmf button

        public static readonly DependencyProperty ToolTipDtmfProperty = DependencyProperty.Register("ToolTipDtmf", typeof(string), typeof(CallObject),
          new UIPropertyMetadata(LangManager.GetValue("TOOLTIP_SENDDTMF", "Send DTMF key")));

        /// <summary>
        /// The text for the button whose visibility is IsEnabledDtmf.
        /// </summary>
        public string ToolTipDtmf
        {
            set { SetValue(ToolTipDtmfProperty, value); }
            get { return (string)GetValue(ToolTipDtmfProperty); }
        }
        #endregion

        #region Properties 
        #region RemoteNumber

        /// <summary>
        /// Starts as an empty string rather than null, so bound text shows nothing before a number
        /// is set; a setter can still store null.
        /// </summary>
        public static readonly DependencyProperty RemoteNumberProperty = DependencyProperty.Register("RemoteNumber", typeof(string), typeof(CallObject),
          new UIPropertyMetadata(string.Empty));

        public string RemoteNumber
        {
            get { return (string)GetValue(RemoteNumberProperty); }
            set { SetValue(RemoteNumberProperty, value); }
        }
        #endregion
        #region RemoteName

        /// <summary>
        /// Kept apart from RemoteNumber; nothing here derives one from the other, so a caller sets
        /// both.
        /// </summary>
        public static readonly DependencyProperty RemoteNameProperty = DependencyProperty.Register("RemoteName", typeof(string), typeof(CallObject),
          new UIPropertyMetadata(string.Empty));

        public string RemoteName
        {
            get { return (string)GetValue(RemoteNameProperty); }
            set { SetValue(RemoteNameProperty, value); }
        }
        #endregion

        #region MyMargin

        /// <summary>
        /// Thickness is a struct, so this default is boxed once and shared; every instance reads a
        /// margin of 0 on all four sides until it is assigned.
        /// </summary>
        public static readonly DependencyProperty MyMarginProperty = DependencyProperty.Register("MyMargin", typeof(Thickness), typeof(CallObject),
          new UIPropertyMetadata(new Thickness(0, 0, 0, 0)));

        public Thickness MyMargin
        {
            get { return (Thickness)GetValue(MyMarginProperty); }
            set { SetValue(MyMarginProperty, value); }
        }
        #endregion

        #region ContactUri

        /// <summary>
        /// Empty by default and stored as a plain string, with no format check on assignment.
        /// </summary>
        public static readonly DependencyProperty ContactUriProperty = DependencyProperty.Register("ContactUri", typeof(string), typeof(CallObject),
          new UIPropertyMetadata(string.Empty));

        public string ContactUri
        {
            set { SetValue(ContactUriProperty, value); }
            get { return (string)GetValue(ContactUriProperty); }
        }
        #endregion

        #region IsHeld

        /// <summary>
        /// Defaults to false, which matches the hold text in the ToolTipCallHoldOn default, so the
        /// tooltip is correct before IsHeld is ever set.
        /// </summary>
        public static readonly DependencyProperty IsHeldProperty = DependencyProperty.Register("IsHeld", typeof(bool), typeof(CallObject),
          new UIPropertyMetadata(false));

        public bool IsHeld
        {
            get { return (bool)GetValue(IsHeldProperty); }
            // A binding or a direct SetValue on IsHeldProperty skips this setter, so the tooltip
            // changes only when IsHeld is assigned in code.
            set
            {
                // The value is stored first, so the read below sees it.
                SetValue(IsHeldProperty, value);
                // Reads back through GetValue rather than using value, so the branch follows the
                // property's effective value: true gives the resume text, false the hold text.
                if (IsHeld)
                    ToolTipCallHoldOn = LangManager.GetValue("TOOLTIP_CALLRESUME", "Resume Call");
                else
                    ToolTipCallHoldOn = LangManager.GetValue("TOOLTIP_CALLHOLD", "Hold Call");
            }
        }

        #endregion

        #region IsMute

        /// <summary>
        /// Holds only the mute state; no tooltip or visibility is derived from it in this class.
        /// </summary>
        public static readonly DependencyProperty IsMuteProperty = DependencyProperty.Register("IsMute", typeof(bool), typeof(CallObject),
          new UIPropertyMetadata(false));

        public bool IsMute
        {
            get { return (bool)GetValue(IsMuteProperty); }
            set { SetValue(IsMuteProperty, value); }
        }

        #endregion
        #endregion
    }
}
