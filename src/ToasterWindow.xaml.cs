using Welsarex.Lync.CI.Manager.Settings;
using Welsarex.Lync.CI.Manager.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Timers;
using Welsarex.Language;
using Welsarex.PopUp;
using Interfaces;

namespace Welsarex.Lync.CI.Manager
{
    /// <summary>
    /// Interaction logic for ToasterWindow.xaml
    /// </summary>
    public partial class ToasterWindow : Window
    {
        private ObservableCollection<CallObject> _callCollection;
        private Win.API.TaskBar _taskBar;
        private ObservableCollection<Call.TeammateCallUI> teammateCallCollection;
        private bool pickupGroupStatus;
        private ObservableCollection<Call.TeammateCallUI> pickupGroupCalls;
        private ObservableCollection<NotificationMessage> notificationMessages;
        private Timer relayoutTimer;
        private DelayedAction delayedAction;

        /// <summary>
        /// Default constructor for the ToasterWindow class.
        /// </summary>
        public ToasterWindow()
        {
            this.InitializeComponent();

            // Both delays are passed as they stand; the relayout timer below calls SetAction every
            // 500 ms, so the 1500 ms value decides how often the queued relayout can actually run.
            this.delayedAction = new DelayedAction(TimeSpan.FromMilliseconds(0), TimeSpan.FromMilliseconds(1500));

            this._callCollection = new ObservableCollection<CallObject>();
            this._taskBar = new Win.API.TaskBar();

            teammateCallCollection = new ObservableCollection<Call.TeammateCallUI>();
            teammateCallListBox.ItemsSource = teammateCallCollection;

            callListBox.ItemsSource = this._callCollection;

            pickupGroupCalls = new ObservableCollection<Call.TeammateCallUI>();
            pickupGroupCallsList.ItemsSource = pickupGroupCalls;

            notificationMessages = new ObservableCollection<NotificationMessage>();
            notificationsListBox.ItemsSource = notificationMessages;

            this.Resources["strCallGroupPickup"] = LangManager.GetValue("LABEL_CALL_GROUP_PICKUP", "Call Group Pickup:");

            // System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread, so
            // the handler must not touch the window directly.
            relayoutTimer = new Timer();
            relayoutTimer.Interval = 500;
            relayoutTimer.Elapsed += RelayoutTimer_Elapsed;
            relayoutTimer.Start();
        }

        private void RelayoutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Each tick hands the same relayout work to the delayed action instead of running it,
            // so a steady 500 ms tick does not force a layout pass every time.
            delayedAction.SetAction(() =>
            {
                // Layout, positioning and the window handle belong to the dispatcher thread, which
                // is why the work is queued onto this window rather than run from the timer
                // thread.
                Utils.Queue(this, () =>
                {
                    // Measure is invalidated before UpdateLayout so the height from SizeToContent
                    // is current when the window is placed next to the taskbar.
                    this.InvalidateMeasure();
                    this.UpdateLayout();

                    Welsarex.Lync.CI.Manager.Windows.Utils.PositionNextToTaskbar(this, this._taskBar, useActualSize: true);
                    // Applied on every relayout instead of once, so the window stays out of
                    // Alt+Tab whenever it is placed again.
                    WindowsAPI.HideFromAltTab(new WindowInteropHelper(this).Handle);
                });
            });
        }

        public bool IsClosed { get; set; }

        /// <summary>
        /// This method does the required operations when this window is closed.
        /// </summary>
        /// <param name="sender">Contains reference to the object that sent this event.</param>
        /// <param name="e">Contains the arguments that supplied with this event.</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            IsClosed = true;
        }

        /// <summary>
        /// This method cancels closing the popup window and hides it when
        /// there are no calls left.
        /// </summary>
        /// <param name="sender">Contains reference to the object that sent this event.</param>
        /// <param name="e">Contains the arguments that supplied with this event.</param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing is always cancelled, so the window is never really closed from here; with
            // calls still listed it simply stays as it is.
            e.Cancel = true;
            if (this._callCollection.Count == 0)
            {
                this.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// This method hides the window when it is loaded.
        /// </summary>
        /// <param name="sender">Contains reference to the object that sent this event.</param>
        /// <param name="e">Contains the arguments that supplied with this event.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// This method adds new call from the teammate.
        /// </summary>
        /// <param name="call">The teammate call</param>
        public void AddTeammateCall(TeammateIncomingCall call)
        {
            if (UcatlSettings.Instance.ShowTeamMemberNotifications)
            {
                var callWrapper = Call.TeammateCallUI.FromCall(call);
                this.teammateCallCollection.Add(callWrapper);
                UpdateUI(true);
            }
        }

        public void AddNotificationMessage(AddPopupMessageArgs e)
        {
           // A repeated id replaces the earlier message rather than adding a second one; messages
           // with id None are never replaced.
           DeleteMessagesById(e.Id); // deletes an earlier message with this id
            var message = new NotificationMessage(e);            
            // The button handler removes the message from the list and refreshes, so the window
            // hides when this empties it.
            message.ButtonClicked += (s, e2) =>
            {
                this.notificationMessages.Remove(message);
                UpdateUI(false);
            };      
            this.notificationMessages.Add(message);
            UpdateUI(true);
        }


        public void DeleteNotificationMessage(DeletePopupMessageArgs e)
        {
            DeleteMessagesById(e.Id); // deletes the message with this id            
            UpdateUI(false);
        }

        private void DeleteMessagesById(PopupMessageType id)
        {
            // None marks messages without an identity; several of them can be listed at once and
            // none is removed by id.
            if (id == PopupMessageType.None)
                return;

            var oldMessage = notificationMessages.FirstOrDefault(m => m.Id == id);
            if (oldMessage != null)
                notificationMessages.Remove(oldMessage);
        }

        private void UpdateUI(bool activate)
        {
            // Focus is only taken for additions, and only when the ToasterInOpen setting asks for
            // it; removals merely refresh.
            if (activate && SettingsProperty.Instance.ToasterInOpen)
                this.Activate();
            RefreshControls();
        }

        /// <summary>
        /// This method removes a call from the teammate.
        /// </summary>
        /// <param name="callId">Specifies the teammate call that needs to be removed.</param>
        internal void RemoveTeammateCall(String callId)
        {
            var callWrapper = this.teammateCallCollection.FirstOrDefault(c => c.CallId == callId);
            // When no call matches, FirstOrDefault gives null and Remove of null leaves the list
            // unchanged, so an unknown id is a no-op.
            this.teammateCallCollection.Remove(callWrapper);
            UpdateUI(false);
        }

        /// <summary>
        /// This method adds new call in the collection.
        /// </summary>
        /// <param name="callObject">Specifies the call that needs to be added in the collection.</param>
        public void SetData(CallObject callObject)
        {
            // Newest call goes first, so the latest incoming call appears at the top of the list.
            _callCollection.Insert(0, callObject);
            UpdateUI(true);
        }

        /// <summary>
        /// This method deletes a call from the collection.
        /// </summary>
        /// <param name="callObject">Specifies the call that needs to be deleted from the collection.</param>
        public void DelData(CallObject callObject)
        {
            
            // Matched by ID, not by reference, so a different CallObject instance for the same
            // call still removes the listed one.
            var call = this._callCollection.FirstOrDefault(c => c.ID == callObject.ID);
            this._callCollection.Remove(call);
            UpdateUI(false);
        }

        internal void SetPickupGroupStatus(PickupGroupArgs pgInfo)
        {
            // The pickup row is shown only when the group is active and the user allows these
            // notifications; otherwise any listed pickup calls are cleared.
            pickupGroupStatus = pgInfo.Status && UcatlSettings.Instance.ShowPickupGroupNotifications;
            if (!pgInfo.Status || !UcatlSettings.Instance.ShowPickupGroupNotifications)
                pickupGroupCalls.Clear();
            else if (pgInfo.CallerNumber != null && pgInfo.CalledNumber != null)
                pickupGroupCalls.Add(new Call.TeammateCallUI
                {
                    CallerNumber = pgInfo.CallerNumber,
                    CallerName = pgInfo.CallerNumber,
                    TeammateNumber = pgInfo.CalledNumber,
                    TeammateName = pgInfo.CalledNumber
                });
            RefreshControls();
        }

        private void RefreshControls()
        {
            dpCallPickup.Visibility = pickupGroupStatus ? Visibility.Visible : Visibility.Collapsed;
            
            if (Empty() )
            {
                this.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                this.Visibility = System.Windows.Visibility.Visible;
            }
            
        }

        private Boolean Empty()
        {
            // The window counts as empty only when every list is empty and no pickup is active; it
            // is hidden then and shown otherwise.
            return _callCollection != null && _callCollection.Count == 0 &&
                teammateCallCollection != null && teammateCallCollection.Count == 0 &&
                !pickupGroupStatus &&
                notificationMessages != null && notificationMessages.Count == 0;
        }

        internal bool HasAllCalls(List<CallObject> callObjectList)
        {
            Func<CallObject, bool> isPresent = call 
                => _callCollection.FirstOrDefault(c=>c.ID == call.ID) != null;
            // An empty list returns true; a duplicate ID in the argument is checked against the
            // same listed call.
            return callObjectList.All(c=>isPresent(c));
        }

        private void btnPickupCall_Click(object sender, RoutedEventArgs e)
        {
            CallManager.PickupCall();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The window height follows its content, so each size change places it again next to
            // the taskbar to keep it in position.
            Welsarex.Lync.CI.Manager.Windows.Utils.PositionNextToTaskbar(this, this._taskBar, useActualSize: true);
        }
    }
}
