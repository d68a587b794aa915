/*
 * Toast for a teammate's incoming call that takes its TeammateCallUI from DataContext and passes
 * the call id to Proxy to take the call over or ignore it. ShowButtons shows or collapses the
 * button panel.
 */
using Welsarex.Lync.CI.Manager.Call;
using Welsarex.Lync.CI.Manager.Windows;
using Welsarex.Satelite;
using System.Windows;
using System.Windows.Controls;

namespace Welsarex.Lync.CI.Manager.UserControls
{
    /// <summary>
    /// Interaction logic for UC_TeammateToasterControl.xaml
    /// </summary>
    public partial class ucTeammateToasterControl : UserControl
    {
        public ucTeammateToasterControl()
        {
            InitializeComponent();

            // Localized text with an English fallback, stored as a resource for the markup.
            this.Resources["strIsCalling"] = Welsarex.Language.LangManager.GetValue("LABEL_ISCALLING", "is calling");
        }

        private bool showButtons;
        public bool ShowButtons
        {
            get { return this.showButtons; }
            set
            {
                showButtons = value;
                spButtons.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Does nothing when DataContext is not a TeammateCallUI. Answering passes the teammate's
        /// number along with the call id.
        /// </summary>
        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            var teammateCall = this.DataContext as TeammateCallUI;
            if (teammateCall != null)
                Proxy.TeammateCallAnswer(teammateCall.CallId, teammateCall.TeammateNumber);
        }

        private void btnIgnore_Click(object sender, RoutedEventArgs e)
        {
            var teammateCall = this.DataContext as TeammateCallUI;
            if (teammateCall != null)
                Proxy.TeammateCallIgnore(teammateCall.CallId);
        }
    }
}
