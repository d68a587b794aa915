/*
 * Hosts the calls control in a window that is hidden or minimized instead of closed, and decides
 * when to show, raise and focus it. The show and activate methods all end in popUpWindow, which
 * weighs the per-direction settings, do-not-disturb and the current visibility, then hands a
 * layout refresh to the shared DelayedAction; call-state changes feed that same DelayedAction.
 * Moving the window restarts a one-second timer whose handler saves the placement into the
 * settings. A message hook and the Activated event keep the video window in step with the window's
 * position.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using static Welsarex.Lync.CI.Manager.Windows.Utils;
using Welsarex.Lync.CI.Manager.Settings;
using Welsarex.Lync.CI.Manager.Windows;
using Welsarex.Language;
using System.Windows.Interop;
using Timer = System.Timers.Timer;
using Interfaces;
using Welsarex.Multimedia;
using System.Windows.Threading;
using Welsarex.ThemeSupport;

namespace Welsarex.Lync.CI.Manager
{
    public partial class CallWindow : BaseWindow
    {
        /// <summary>
        /// Win32 message sent when the window's size, position or Z order is about to change;
        /// WndProc reacts to it.
        /// </summary>
        private const int WM_WINDOWPOSCHANGING = 0x0046;

        Timer _locationChangedTimer = null;

        public CallWindow()
        {
            InitializeComponent();
            SetupLocationChangedTimer();
            CallManager.CallsStateChanged += new EventHandler<CallsStateChangedArgs>(CallManager_CallsStateChanged);

            // Shared by CallManager_CallsStateChanged and popUpWindow; both pass it the same
            // layout refresh.
            delayedAction = new DelayedAction(TimeSpan.FromMilliseconds(0), TimeSpan.FromMilliseconds(1500));
        }

        void CallManager_CallsStateChanged(object sender, CallsStateChangedArgs e)
        {
            delayedAction.SetAction(() =>
             {
                 Utils.Queue(this, () => { ForceUpdateLayout(); });
             });
        }

        private void SetupLocationChangedTimer()
        {
            _locationChangedTimer = new Timer();
            _locationChangedTimer.Elapsed += _locationChangedTimer_Elapsed;
        }

        public void LoadDefaultPos()
        {
            Utils.Queue(this, () =>
            {
                this.Top = 0;
                this.Left = 0;
            });
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The window starts hidden; popUpWindow decides later whether to show it.
            Visibility = System.Windows.Visibility.Hidden;
            this.Title = LangManager.GetValue("TITEL_CALLWINDOW", "Calls");
            // Restores the placement that _locationChangedTimer_Elapsed saved after earlier moves.
            WindowPlacement.SetPlacement(this, UcatlSettings.Instance.CallWindowPlacement);
            this.Activated += CallWindow_Activated;

            // The window handle exists once the window has loaded, so the hook is added here
            // rather than in the constructor.
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            source.AddHook(WndProc);
        }

        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Each pending move or resize queues a video window update so the video follows the
            // window.
            if (msg == WM_WINDOWPOSCHANGING)
            {
                Utils.Queue(this, () =>
                {
                    calls.UpdateVideoWindow();
                });
            }
            // Leaving handled false lets WPF go on processing the message normally.
            handled = false;
            return IntPtr.Zero;
        }

        void CallWindow_Activated(object sender, EventArgs e)
        {
            calls.UpdateVideoWindow();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is always cancelled, so the window object lives on: with no calls it is
            // hidden and dropped from the taskbar, otherwise it is minimized and kept there.
            e.Cancel = true;

            if (!calls.HasCalls())
            {
                Visibility = Visibility.Hidden;
                ShowInTaskbar = false;
            }
            else
            {
                WindowState = WindowState.Minimized;
                ShowInTaskbar = true;
            }
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // Setting Interval on a running System.Timers.Timer restarts its count, so a drag that
            // keeps moving the window delays the save until about one second after the last move.
            _locationChangedTimer.Start();
            _locationChangedTimer.Interval = 1000;
        }

        public void ShowCallWindow(bool isTopmost)
        {
            Utils.Queue(this, () =>
            {
                // Passes fromUser true, so the window is shown unless do-not-disturb is on.
                popUpWindow(true, false, true, true, isTopmost, DIRECTION.OUTGOING, false);
            });
        }

        public void ShowAskDialWindow(bool fromUser, bool isShowAskDial, bool isTopmost, DIRECTION dir)
        {
            Utils.Queue(this, () =>
            {
                popUpWindow(fromUser, false, true, true, isTopmost, dir, isShowAskDial);
            });
        }

        /// <summary>
        /// Unlike the two methods above, runs popUpWindow directly rather than through Utils.Queue,
        /// and passes open as isCallActive so an active call shows the window whatever the open
        /// settings say (do-not-disturb still hides it).
        /// </summary>
        public void ActivateCallWindow(bool open, bool focus, bool isTopmost, DIRECTION direction)
        {
            popUpWindow(false, open, true, focus, isTopmost, direction, false);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            this.InvalidateMeasure();
            this.UpdateLayout();
        }

        public void DontShow()
        {
            ShowInTaskbar = false;
            Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Visibility rule: show when do-not-disturb is off and at least one of popUp, isCallActive
        /// or already-visible holds, otherwise hide. Example: an incoming call with CallWinInOpen
        /// false, fromUser and isCallActive false and the window hidden stays hidden; the same call
        /// with CallWinInOpen true is shown.
        /// </summary>
        private void popUpWindow(bool fromUser, bool isCallActive, bool bringToFront, bool isSetFocus, bool isTopmost, DIRECTION direction, bool isShowAskDial)
        {
            calls.UpdateDialpadVisibility();

            // Restores a minimized window, which Window_Closing produces while calls exist, before
            // visibility is decided.
            WindowState = WindowState.Normal;

            bool popUp = (direction == DIRECTION.INCOMING && SettingsProperty.Instance.CallWinInOpen || direction == DIRECTION.OUTGOING && SettingsProperty.Instance.CallWinOutOpen) || fromUser;
            if (LyncComManager.DoNotDisturb() == false && (popUp || isCallActive || Visibility == Visibility.Visible))
            {
                ShowInTaskbar = true;
                Visibility = Visibility.Visible;
            }
            else
            {
                ShowInTaskbar = false;
                Visibility = Visibility.Hidden;
            }

            calls.UpdateAskDialVisibility(isShowAskDial);

            Topmost = isTopmost;
            // Setting Topmost to true and straight back to false raises the window above others
            // without leaving it topmost; every caller passes bringToFront true.
            if (bringToFront && !Topmost)
            {
                Topmost = true;
                Topmost = false;
            }
            bool preferFocus = direction == DIRECTION.INCOMING ? SettingsProperty.Instance.CallWinInActivate : SettingsProperty.Instance.CallWinOutActivate;
            // Focus is taken only while the keypad is shown, and then for user requests or when
            // isSetFocus and the direction's Activate setting agree; e.g. an outgoing call with
            // isSetFocus true and CallWinOutActivate false is not focused.
            if ((isSetFocus && preferFocus || fromUser) && SettingsProperty.Instance.ShowKeypad)
            {
                WindowsAPI.SetForegroundWindow(
                new WindowInteropHelper(this).Handle);
                calls.FocusDialpad();
            }

            calls.UpdateVideoWindow();

            delayedAction.SetAction(() =>
            {
                Utils.Queue(this, () => ForceUpdateLayout());
            });
        }

        private void ForceUpdateLayout()
        {
            this.InvalidateMeasure();
            this.UpdateLayout();
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the timer is stopped here
        /// and the placement read and save are passed to Utils.Queue; a zero-size placement is not
        /// saved, so the last saved one is kept.
        /// </summary>
        void _locationChangedTimer_Elapsed(object sender, EventArgs e)
        {
            _locationChangedTimer.Stop();
            Utils.Queue(this, () =>
            {
                if (!WindowPlacement.GetWindowPlacement(this).IsZeroSize())
                {
                    UcatlSettings.Instance.CallWindowPlacement = WindowPlacement.GetPlacement(this);
                    UcatlSettings.Instance.Save();
                }
            });
        }

        public UserControls.ucAskDial AskDial => calls.AskDial;
        DelayedAction delayedAction = null;

        public void UpdateVoicemail(bool hasVoicemail)
        {
            calls.UpdateVoicemail(hasVoicemail);
        }
    }
}
