/*
 * Keypad control that appends pressed keys to TxtDialValue and reports them through events:
 * DigitDialed for each key, Called or Transferred with the whole text, Redialed, and
 * VoicemailRequested. DialPadButton_Click picks the action from the clicked button's Tag string.
 * When HandlesLongPress is set, a click on 0 or 1 is timed from _startTime, which
 * btn_0_PreviewMouseLeftButtonDown records. The Show* properties collapse or restore rows and
 * labels, and the redial label builds a menu from UcatlSettings.Instance.LastDialedNumbers.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;
using Welsarex.Lync.CI.Manager;
using Welsarex.Lync.CI.Manager.Settings;

namespace Welsarex.Lync.CI.Manager.UserControls
{
    public partial class ucDialpad : UserControl
    {
        public ucDialpad()
        {
            InitializeComponent();

            lblEnter.Content = Welsarex.Language.LangManager.GetValue("LABEL_CALL", "Call").ToUpper();
            lblTransfer.Content = Welsarex.Language.LangManager.GetValue("LABEL_TRANSFER", "Transfer").ToUpper();
        }

        public event EventHandler<DigitDialedEventArgs> DigitDialed;
        public event EventHandler<NumberDialedEventArgs> Transferred;
        public event EventHandler<NumberDialedEventArgs> Called;
        public event EventHandler<EventArgs> VoicemailRequested;
        public event EventHandler<EventArgs> Redialed;

        public void FocusTextBox()
        {
            TxtDialValue.Focus();
        }

        /// <summary>
        /// In read-only mode the text box is disabled, so the caret is moved to the end and the
        /// view is scrolled past the last character to keep the newest digits visible. In editable
        /// mode the caret is placed after the appended text instead. DigitDialed fires after the
        /// text has changed in both modes.
        /// </summary>
        public void Dial(string digit)
        {
            if (this.IsReadOnlyTextBox)
            {
                TxtDialValue.Text += digit;
                TxtDialValue.CaretIndex = TxtDialValue.Text.Length;
                var position = TxtDialValue.GetRectFromCharacterIndex(TxtDialValue.CaretIndex);
                this.TxtDialValue.ScrollToHorizontalOffset(position.Right * 2);
            }
            else
            {
                TxtDialValue.Text += digit;
                TxtDialValue.Select(TxtDialValue.Text.Length, 1);
            }

            if (DigitDialed != null) DigitDialed(this, new DigitDialedEventArgs(digit));
        }

        /// <summary>
        /// Raises no event.
        /// </summary>
        public void Clear()
        {
            TxtDialValue.Text = "";
        }

        private void DialPadButton_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // Tags are compared in lower case, so "Call" and "call" both match.
            if (btn == null || btn.Tag == null)
                return;

            if (btn.Tag.ToString().ToLower() == "call")
            {
                // An empty entry raises nothing. Otherwise the text is cleared only after the
                // handlers have seen it.
                if (TxtDialValue.Text.Length > 0)
                {
                    if (Called != null) Called(this, new NumberDialedEventArgs(TxtDialValue.Text));
                    TxtDialValue.Text = String.Empty;
                }
            }
            else if (btn.Tag.ToString().ToLower() == "transfer")
            {
                if (TxtDialValue.Text.Length > 0)
                {
                    if (Transferred != null) Transferred(this, new NumberDialedEventArgs(TxtDialValue.Text));
                    TxtDialValue.Text = String.Empty;
                }
            }
            else if (btn.Tag.ToString().ToLower() == "redial")
            {
                if (Redialed != null) Redialed(this, EventArgs.Empty);
            }
            else if (btn.Tag.ToString().ToLower() == "0")
            {
                // This is a long press when more than one second has passed. For example, 1.5 s on
                // 0 dials "+", while exactly 1.0 s dials "0".
                TimeSpan t = new TimeSpan(DateTime.Now.Ticks - _startTime.Ticks);
                if ((t.TotalSeconds > 1) && HandlesLongPress)
                {
                    Dial("+");
                }
                else
                {
                    Dial(btn.Tag.ToString());
                }
            }
            else if (btn.Tag.ToString().ToLower() == "1")
            {
                TimeSpan t = new TimeSpan(DateTime.Now.Ticks - _startTime.Ticks);
                // A long press on 1 asks for voicemail and appends no digit.
                if ((t.TotalSeconds > 1) && HandlesLongPress)
                {
                    if (VoicemailRequested != null) VoicemailRequested(this, EventArgs.Empty);
                }
                else
                {
                    Dial(btn.Tag.ToString());
                }
            }
            else
            {
                Dial(btn.Tag.ToString());
            }
        }

        /// <summary>
        /// Press time for long-press detection, written on the preview mouse-down.
        /// </summary>
        DateTime _startTime;
        public bool HandlesLongPress { get; set; }

        private bool showCallRow = false;
        public bool ShowCallRow
        {
            get { return showCallRow; }
            set
            {
                showCallRow = value;
                // The "keyHeight" resource must hold a double, or the unboxing cast throws. A
                // height of 0 collapses the row without removing it.
                rowCallButtons.Height = new GridLength(showCallRow ? (double)(this.Resources["keyHeight"]) : 0.0);
                // The "lettersVisibility" resource follows the call row's state.
                this.Resources["lettersVisibility"] = (value ? Visibility.Visible : Visibility.Collapsed);
            }
        }

        private bool showTransferRow = false;
        public bool ShowTransferRow
        {
            get { return showTransferRow; }
            set
            {
                showTransferRow = value;
                rowTransferButton.Height = new GridLength(showTransferRow ? (double)(this.Resources["keyHeight"]) : 0.0);
            }
        }

        private bool showClearButton = false;
        public bool ShowClearButton
        {
            get { return showClearButton; }
            set
            {
                showClearButton = value;
                lblClearNumber.Visibility = showClearButton ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private bool isReadOnlyTextBox = false;
        public bool IsReadOnlyTextBox
        {
            get { return isReadOnlyTextBox; }
            set {
                isReadOnlyTextBox = value;
                // Disabling the box blocks typing, and Dial switches to its scrolling branch.
                TxtDialValue.IsEnabled = !isReadOnlyTextBox;
            }
        }

        private bool isRedirect = false;
        /// <summary>
        /// Only relabels the transfer key. The key still raises Transferred.
        /// </summary>
        public bool IsRedirect
        {
            get { return isRedirect; }
            set
            {
                isRedirect = value;
                if (isRedirect)
                    lblTransfer.Content = Welsarex.Language.LangManager.GetValue("LABEL_REDIRECT", "Redirect").ToUpper();
                else
                    lblTransfer.Content = Welsarex.Language.LangManager.GetValue("LABEL_TRANSFER", "Transfer").ToUpper();
            }
        }

        private void TxtDialValue_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Enter raises Called when the call row is shown, otherwise Transferred when the
            // transfer row is shown. The text is cleared on every Enter, even when neither event
            // is raised.
            if (e.Key == Key.Return)
            {
                if (TxtDialValue.Text.Length > 0)
                {
                    if (this.ShowCallRow)
                    {
                        if (Called != null) Called(this, new NumberDialedEventArgs(TxtDialValue.Text));
                    }
                    else if (this.ShowTransferRow)
                    {
                        if (Transferred != null) Transferred(this, new NumberDialedEventArgs(TxtDialValue.Text));
                    }
                }
                TxtDialValue.Text = String.Empty;
            }
        }

        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The event is marked handled and the menu is rebuilt from the current list on each
            // click. ToList takes a snapshot, and each menu item captures its own number.
            e.Handled = true;
            redialMenu.Items.Clear();

            if (UcatlSettings.Instance.LastDialedNumbers != null)
            {
                foreach (var number in UcatlSettings.Instance.LastDialedNumbers.ToList())
                {
                    MenuItem mi = new MenuItem() { Header = number };
                    mi.Click += new RoutedEventHandler((s, e2) =>
                    {
                        // Choosing a menu entry raises Called with that number, not Redialed.
                        if (Called != null) Called(this, new NumberDialedEventArgs(number));
                    });
                    redialMenu.Items.Add(mi);
                }
            }

            redialMenu.IsOpen = true;
        }

        private void lblClearNumber_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TxtDialValue.Text = "";
        }

        private void btn_0_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _startTime = DateTime.Now;
        }
    }

    public class DigitDialedEventArgs : EventArgs
    {
        public string Digit { get; private set; }

        public DigitDialedEventArgs(string digit)
        {
            this.Digit = digit;
        }
    }

    public class NumberDialedEventArgs : EventArgs
    {
        public string Number { get; private set; }

        public NumberDialedEventArgs(string number)
        {
            this.Number = number;
        }
    }
}
