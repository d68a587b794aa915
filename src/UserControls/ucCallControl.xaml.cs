/*
 * Handles the buttons and popups for one call, taken from the CallObject in DataContext: accept,
 * hang up, hold, mute, open IM, show more or less, forward, and DTMF. Forwarding and DTMF each use
 * a dialpad held in a static field, so all instances share one of each. Whichever control opens a
 * popup moves the shared dialpad into its own border and subscribes to it, and removes both again
 * when the popup closes or the control unloads. Number and digit events from the dialpads go to
 * Satelite.Proxy together with the call's Satelite and ID.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Welsarex.Lync.CI.Manager;
using Welsarex.Lync.CI.Manager.DragDrop;
using Welsarex.ThemeSupport;

namespace Welsarex.Lync.CI.Manager.UserControls
{
    public partial class ucCallControl : UserControl
    {
        /// <summary>
        /// One dialpad of each kind is created by the first instance and reused by all later ones.
        /// A WPF element can have only one parent, so every holder puts a fresh Label in its border
        /// when it gives the dialpad up.
        /// </summary>
        static ucDialpad _forward;
        static ucDialpad _dtmf;

        public ucCallControl()
        {
            InitializeComponent();
            Unloaded += UcCallControl_Unloaded;
            if (_forward == null)
            {
                _forward = new ucDialpad { ShowCallRow = false, ShowTransferRow = true, HandlesLongPress = false };
            }
            if (_dtmf == null)
            {
                _dtmf = new ucDialpad { ShowCallRow = false, ShowTransferRow = false, HandlesLongPress = false, IsReadOnlyTextBox = true, ShowClearButton = false };
            }
        }

        /// <summary>
        /// Detaches the shared dialpads and this control's handlers so that a control unloaded with
        /// a popup still open keeps no reference to them.
        /// </summary>
        private void UcCallControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _forward.Transferred -= forwardDialpad_Transferred;
            _dtmf.DigitDialed -= dtmfDialpad_DigitDialed;
            brdForwardDialpad.Child = new Label();
            brdDtmfDialpad.Child = new Label();
        }

        /// <summary>
        /// Keyboard input goes to the DTMF dialpad only while its popup is open and only as one
        /// character from 0–9, * or #. For example, "5" dials 5, while "a" or the two-character
        /// text "12" is ignored.
        /// </summary>
        private void btnDtmf_TextInput(object sender, TextCompositionEventArgs e)
        {
            string text = e.Text;
            char d;
            if ((dtmfWindow.IsOpen) && (text.Length == 1))
            {
                d = text[0];
                if (((d == '*') || (d == '#')) || (((d >= '0') && (d <= '9'))))
                {
                    _dtmf.Dial(d.ToString());
                }
            }
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            var call = this.DataContext as CallObject;
            if (call == null) { return; }

            call.Accept();
        }

        private void btnHangup_Click(object sender, RoutedEventArgs e)
        {
            var call = this.DataContext as CallObject;
            if (call == null) { return; }

            call.Hangup();
        }

        private void btnHangupAndIm_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as CallObject)?.HangupAndStartIm();
        }

        /// <summary>
        /// Toggles between held and talking based on call.IsHeld. Putting the call on hold also
        /// closes the forward popup.
        /// </summary>
        private void btnHold_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is FlatButton)) { return; }
            var call = this.DataContext as CallObject;
            if (call == null) { return; }
            if (call.IsHeld)
            {
                call.Talk();
            }
            else
            {
                call.Hold();
                forwardWindow.IsOpen = false;
            }
        }

        /// <summary>
        /// A click is dropped while ShouldIgnore is true. The Closed handler arms this through
        /// SetIgnoreDeadline, so a click that arrives as the popup closes does not reopen it.
        /// Otherwise the button's checked state drives the popup.
        /// </summary>
        private void btnForward_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as FlatButton;
            if (button == null) { return; }
            if (button.ShouldIgnore)
            {
                return;
            }
            button.IsChecked = !button.IsChecked;
            forwardWindow.IsOpen = button.IsChecked;
        }

        private void forwardWindow_Opened(object sender, EventArgs e)
        {
            DragDropHandler.SetIsDragSource(this, false);
            brdForwardDialpad.Child = _forward;
            _forward.Transferred += forwardDialpad_Transferred;
            _forward.FocusTextBox();
        }

        /// <summary>
        /// Drag from this control was turned off while the popup was open and is turned back on
        /// here. The button is unchecked to match the closed popup.
        /// </summary>
        private void forwardWindow_Closed(object sender, EventArgs e)
        {
            DragDropHandler.SetIsDragSource(this, true);
            brdForwardDialpad.Child = new Label();
            _forward.Transferred -= forwardDialpad_Transferred;
            btnForward.SetIgnoreDeadline();
            btnForward.IsChecked = false;
        }

        private void btnDtmf_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as FlatButton;
            if (button == null) { return; }
            if (button.ShouldIgnore)
            {
                return;
            }
            button.IsChecked = !button.IsChecked;
            dtmfWindow.IsOpen = button.IsChecked;
        }

        private void dtmfWindow_Opened(object sender, EventArgs e)
        {
            DragDropHandler.SetIsDragSource(this, false);
            // The text is cleared on every open, and DigitDialed is subscribed last, so digits
            // left from an earlier call are not carried over.
            brdDtmfDialpad.Child = _dtmf;
            _dtmf.FocusTextBox();
            _dtmf.Clear();
            _dtmf.DigitDialed += dtmfDialpad_DigitDialed;
        }

        private void dtmfWindow_Closed(object sender, EventArgs e)
        {
            DragDropHandler.SetIsDragSource(this, true);
            brdDtmfDialpad.Child = new Label();
            _dtmf.DigitDialed -= dtmfDialpad_DigitDialed;
            btnDtmf.SetIgnoreDeadline();
            btnDtmf.IsChecked = false;
        }

        /// <summary>
        /// When there is no call, the button is left unchanged. Otherwise it is flipped first, and
        /// its new state chooses between Mute and Unmute.
        /// </summary>
        private void btnMute_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as FlatButton;
            if (button == null) return;
            var call = this.DataContext as CallObject;
            if (call == null) return;
            button.IsChecked = !button.IsChecked;
            if (button.IsChecked)
            {
                call.Mute();
            }
            else
            {
                call.Unmute();
            }
        }

        private void presenceIndicator_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var call = this.DataContext as CallObject;
            if (call == null) { return; }
            call.OpenLyncCommunication();
        }

        private void btnIm_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as CallObject)?.OpenLyncCommunication();
        }

        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as CallObject)?.ShowMore(true);
        }

        private void btnLess_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as CallObject)?.ShowMore(false);
        }

        /// <summary>
        /// The popup is closed before the call check, so a transfer always dismisses it, even when
        /// DataContext holds no CallObject.
        /// </summary>
        void forwardDialpad_Transferred(object sender, NumberDialedEventArgs e)
        {
            forwardWindow.IsOpen = false;
            var call = this.DataContext as CallObject;
            if (call == null) { return; }
            Satelite.Proxy.BeginCallForward(call.Satelite, call.ID, e.Number);
        }

        void dtmfDialpad_DigitDialed(object sender, DigitDialedEventArgs e)
        {
            var call = this.DataContext as CallObject;
            if (call != null)
            {
                Satelite.Proxy.SendDtmf(call.Satelite, call.ID, e.Digit);
            }
        }
    }
}
