/*
 * Toast for a call that drives the CallObject in DataContext: accept, hang up, hang up and start
 * an IM, or redirect. Redirect toggles a popup that hosts the shared dialpad. The dialpad is set
 * up as transfer-only with the Redirect label, and this toast subscribes to its Transferred event
 * only while the popup is open. A number entered there redirects the call and empties the pad.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Welsarex.Lync.CI.Manager.DragDrop;

namespace Welsarex.Lync.CI.Manager.UserControls
{
    public partial class ucToasterControl : UserControl
    {
        /// <summary>
        /// One keypad shared by all toasts; a WPF element has only one parent, so each toast places
        /// it in its popup on open and removes it on close and on unload.
        /// </summary>
        static ucDialpad forward;

        public ucToasterControl()
        {
            InitializeComponent();
            this.Resources["strCalling"] = Welsarex.Language.LangManager.GetValue("LABEL_CALLING", "Calling");

            // The shared pad is created by the first toast, and later toasts reuse it.
            if (forward == null)
            {
                forward = new ucDialpad()
                {
                    ShowCallRow = false,
                    ShowTransferRow = true,
                    HandlesLongPress = false,
                    IsRedirect = true
                };
            }
            this.Unloaded += new RoutedEventHandler(UcToasterControl_Unloaded);
        }

        private void UcToasterControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Swapping in a new Label detaches the shared pad if this toast still hosts it, so
            // another toast can take it. Removing the handler with a new delegate works because
            // delegates compare by target and method, and removing one that was never added does
            // nothing.
            this.brdForwardDialpad.Child = new System.Windows.Controls.Label();
            forward.Transferred -= new EventHandler<NumberDialedEventArgs>(forwardDialpad_Transferred);
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            var call = (this.DataContext as CallObject);
            if (call == null)
                return;

            call.Accept();
        }

        private void btnStartIm_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as CallObject)?.HangupAndStartIm();
        }

        private void btnHangup_Click(object sender, RoutedEventArgs e)
        {
            var call = (this.DataContext as CallObject);
            if (call == null)
                return;

            call.Hangup();
        }

        private void btnRedirect_Click(object sender, RoutedEventArgs e)
        {
            // Clicks are skipped while ShouldIgnore reports true. The deadline it uses is set when
            // the popup opens.
            if (this.btnRedirect.ShouldIgnore)
                return;

            btnRedirect.IsChecked = !this.btnRedirect.IsChecked;
            this.redirectWindow.IsOpen = this.btnRedirect.IsChecked;
        }

        private void redirectWindow_Opened(object sender, EventArgs e)
        {
            // The toast is not a drag source while the popup is open, and this is restored on
            // close.
            DragDropHandler.SetIsDragSource(this, false);

            this.brdForwardDialpad.Child = forward;
            forward.FocusTextBox();
            forward.Transferred += new EventHandler<NumberDialedEventArgs>(forwardDialpad_Transferred);

            this.btnRedirect.SetIgnoreDeadline();
        }

        private void redirectWindow_Closed(object sender, EventArgs e)
        {
            DragDropHandler.SetIsDragSource(this, true);

            // The handler is removed before the pad is detached, so only the toast hosting the pad
            // reacts to it. Unchecking keeps the button in step when the popup is closed from
            // code, as in forwardDialpad_Transferred.
            forward.Transferred -= new EventHandler<NumberDialedEventArgs>(forwardDialpad_Transferred);
            this.brdForwardDialpad.Child = null;
            this.btnRedirect.IsChecked = false;
        }

        private void forwardDialpad_Transferred(object sender, NumberDialedEventArgs e)
        {
            // Closes the popup before redirecting. When DataContext is not a CallObject, the pad's
            // text is left as is.
            this.redirectWindow.IsOpen = false;

            var call = (this.DataContext as CallObject);
            if (call == null)
                return;

            call.Redirect(e.Number);
            forward.Clear();
        }
    }
}
