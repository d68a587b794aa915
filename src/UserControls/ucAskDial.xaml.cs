/*
 * Shows a contact with a dial button for each of its work, home and mobile numbers. SetData stores
 * the numbers, starts a contact search and queues UI updates that show a row only for numbers that
 * are not empty. The display name is filled in later, when the shared search event reports a
 * result for this contact. Each dial button passes its stored number to CallManager.CallInitiate,
 * and the close button raises OnClose.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Welsarex.Satelite;

namespace Welsarex.Lync.CI.Manager.UserControls
{
    /// <summary>
    /// Interaction logic for ucAskDial.xaml
    /// </summary>
    public partial class ucAskDial : UserControl
    {
        public delegate void CloseHandler();
        public event CloseHandler OnClose;

        /// <summary>
        /// All four values stay empty until SetData runs, so a dial click before that passes an
        /// empty string.
        /// </summary>
        private string _workPhone = string.Empty;
        private string _homePhone = string.Empty;
        private string _mobilePhone = string.Empty;
        private string _contactId = string.Empty;

        public ucAskDial()
        {
            InitializeComponent();

            btnCallInProgress.ToolTip = Welsarex.Language.LangManager.GetValue("TOOLTIP_CALLINPROGRESS", "Call in progress...");

            // Subscribes to a shared static event. The handler takes only the search this dialog
            // started, whose searchId is the contact shown.
            Multimedia.MSearchInterface.OnContactFound += MSearchInterface_OnContactFound;
        }

        public void SetData(string contactId, string workPhone, string homePhone, string mobilePhone)
        {
            _workPhone = workPhone;
            _homePhone = homePhone;
            _mobilePhone = mobilePhone;
            _contactId = contactId;

            // The name arrives later through OnContactFound, not from this call; until then, and
            // when the search finds nobody, no name is shown.
            Utils.Queue(this, new Action(() => txtRemoteName.Text = String.Empty));
            // contactId is passed for both arguments; MSearchInterface_OnContactFound recognises
            // its own reply by a searchId equal to _contactId.
            Multimedia.MSearchInterface.SearchContact(contactId, contactId);

            // The queued action reads the fields when it runs, not when it is queued.
            Utils.Queue(this, new Action(() =>
            {
                contactIndicator.ContactUri = contactId;
                btnCallInProgress.Visibility = Visibility.Collapsed;

                if (!String.IsNullOrEmpty(_workPhone))
                {
                    panWorkDial.Visibility = Visibility.Visible;
                    btnWorkDial.ToolTip = Welsarex.Language.LangManager.GetValue("LABEL_DIAL", "Dial:") + " " + _workPhone;
                    txtWorkDial.Text = _workPhone;
                }
                else
                {
                    panWorkDial.Visibility = Visibility.Collapsed;
                }

                if (!String.IsNullOrEmpty(_homePhone))
                {
                    // The home number is cut at its first semicolon and the shorter value is
                    // stored back, so the dial button uses it too; for example "12345;ext=7"
                    // becomes "12345".
                    int pos = _homePhone.IndexOf(";");
                    if (pos >= 0)
                    {
                        _homePhone = _homePhone.Substring(0, pos);
                    }

                    panHomeDial.Visibility = Visibility.Visible;
                    btnHomeDial.ToolTip = Welsarex.Language.LangManager.GetValue("LABEL_DIAL", "Dial:") + " " + _homePhone;
                    txtHomeDial.Text = _homePhone;
                }
                else
                {
                    panHomeDial.Visibility = Visibility.Collapsed;
                }

                if (!String.IsNullOrEmpty(_mobilePhone))
                {
                    panMobiDial.Visibility = Visibility.Visible;
                    btnMobiDial.ToolTip = Welsarex.Language.LangManager.GetValue("LABEL_DIAL", "Dial:") + " " + _mobilePhone;
                    txtMobiDial.Text = _mobilePhone;
                }
                else
                {
                    panMobiDial.Visibility = Visibility.Collapsed;
                }
            }));
        }


        private void MSearchInterface_OnContactFound(bool isFound, string contactUri, string displayName, string searchId)
        {
            // Ignores failed searches and replies for other contacts; if SetData is called again
            // for a different contact, a late reply for the earlier one is dropped because
            // _contactId has changed.
            if (!isFound || searchId != _contactId) return;

            // Applied through Utils.Queue, like the other text changes in this control.
            Utils.Queue(this, new Action(() =>
            {
                txtRemoteName.Text = displayName;
            }));
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void btnHomeDial_Click(object sender, RoutedEventArgs e)
        {
            // Uses _homePhone as trimmed at the semicolon by the action queued in SetData.
            CallManager.CallInitiate(_homePhone);
        }

        private void btnWorkDial_Click(object sender, RoutedEventArgs e)
        {
            CallManager.CallInitiate(_workPhone);
        }

        private void btnMobileDial_Click(object sender, RoutedEventArgs e)
        {
            CallManager.CallInitiate(_mobilePhone);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Checked first because raising an event with no subscribers would throw.
            if (OnClose != null)
            {
                OnClose();
            }
        }
    }
}
