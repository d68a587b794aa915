/*
 * Holds the display state of a teammate's incoming call for WPF binding, and every property set
 * goes through SetValue, which raises PropertyChanged. Setting TeammateNumber or CallerNumber also
 * starts a contact search through MSearchInterface, and the search callback hands the found
 * display name and URI to Utils.AppQueue, which then sets the matching name and URI properties.
 * FromCall builds an instance from a TeammateIncomingCall and starts both names as the raw
 * numbers.
 */
using Interfaces;
using Welsarex.Multimedia;
using Welsarex.Properties;
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.ComponentModel;
using Microsoft.Lync.Model;

namespace Welsarex.Lync.CI.Manager.Call
{
    public class TeammateCallUI : INotifyPropertyChanged
    {
        private string callId;
        public string CallId
        {
            get { return callId; }
            set { SetValue(ref callId, value); }
        }

        private string teammateNumber;
        public string TeammateNumber
        {
            get { return teammateNumber; }
            set {
                SetValue(ref teammateNumber, value);
                // A search starts on every assignment, even when the same number is set again. The
                // display name is read with an "as String" cast, so a value that is not a string
                // leaves TeammateName null.
                MSearchInterface.SearchContact(teammateNumber, (contact) => {
                    Utils.AppQueue(() => {
                        this.TeammateName = contact.GetContactInformation(ContactInformationType.DisplayName) as String;
                        this.TeammateUri = contact.Uri;
                    });
                });
            }
        }

        private string teammateName;
        public string TeammateName
        {
            get { return teammateName; }
            set { SetValue(ref teammateName, value); }
        }

        private string teammateUri;
        public string TeammateUri
        {
            get { return teammateUri; }
            set { SetValue(ref teammateUri, value); }
        }

        private string callerNumber;
        public string CallerNumber
        {
            get { return callerNumber; }
            set {
                SetValue(ref callerNumber, value);
                MSearchInterface.SearchContact(callerNumber, (contact) => {
                    Utils.AppQueue(() => {
                        this.CallerName = contact.GetContactInformation(ContactInformationType.DisplayName) as String;
                        this.CallerUri = contact.Uri;
                    });
                });
            }
        }

        private string callerName;
        public string CallerName
        {
            get { return callerName; }
            set { SetValue(ref callerName, value); }
        }

        private string callerUri;
        public string CallerUri
        {
            get { return callerUri; }
            set { SetValue(ref callerUri, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Object initializer members run in the order written, so each number's search is started
        /// before its name is set to the number.
        /// </summary>
        public static TeammateCallUI FromCall(TeammateIncomingCall call)
        {
            return new TeammateCallUI() {
                CallId = call.CallId,
                TeammateNumber = call.TeammateNumber,
                TeammateName = call.TeammateNumber,
                CallerNumber = call.CallerNumber,
                CallerName = call.CallerNumber
            };
        }

        /// <summary>
        /// There is no equality check, so each assignment raises PropertyChanged even when the
        /// value is unchanged. CallerMemberName fills in the calling property's name, for example
        /// "CallerUri" when called from that setter.
        /// </summary>
        private void SetValue<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string caller = null)
        {
            field = value;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(caller));
        }

        /// <summary>
        /// Each read looks the text up again, with the English text as fallback, and no change
        /// notification is raised for these.
        /// </summary>
        public string ToolTipCallTakeOver { get { return Welsarex.Language.LangManager.GetValue("BTN_TEAM_TAKE_OVER_CALL", "Take Over Call"); } }
        public string ToolTipCallIgnore { get { return Welsarex.Language.LangManager.GetValue("BTN_TEAM_IGNORE_CALL", "Ignore Call"); } }
    }
}
