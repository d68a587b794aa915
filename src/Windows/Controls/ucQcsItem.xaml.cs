/*
 * A clickable entry for one contact endpoint, where a click either hangs up the endpoint's current
 * call or starts a new one. Call state comes from CallManager and, for addresses containing '@',
 * from the Skype call remote URIs. Skype endpoints are dialed through Lync automation and phone
 * numbers through CallManager. Each endpoint type also gets a localized upper-case label and a
 * sort key.
 */
using Microsoft.Lync.Model;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Welsarex.Language;
using System;
using Welsarex.Satelite;

namespace Welsarex.Lync.CI.Manager.Windows.Controls
{
	public partial class ucQcsItem : UserControl
	{
		public ucQcsItem()
		{
			InitializeComponent();
		}

		private void btn_Click(object sender, RoutedEventArgs e)
		{
			(DataContext as ItemContext)?.HandleClick();
		}



		/// <summary>
		/// Derives from DependencyObject so that HasCall can notify bindings; the other properties
		/// are plain and are set only in the constructor or in UpdateCallId.
		/// </summary>
		public class ItemContext : DependencyObject
		{
			public ContactEndpointType EndPointType { get; private set; }

			public string PhoneType
			{
				get
				{
					switch (EndPointType)
					{
						case ContactEndpointType.Lync:
							return LangManager.GetValue("LABEL_SKYPE", "Skype:").ToUpper();
						case ContactEndpointType.WorkPhone:
							return LangManager.GetValue("LABEL_WORK", "Work:").ToUpper();
						case ContactEndpointType.MobilePhone:
							return LangManager.GetValue("LABEL_MOBILE", "Mobile:").ToUpper();
						case ContactEndpointType.HomePhone:
							return LangManager.GetValue("LABEL_HOME", "Home:").ToUpper();
						default:
							return LangManager.GetValue("LABEL_OTHER", "Other:").ToUpper();
					}
				}
			}

			public string Number { get; private set; }

			public string DisplayNumber { get; private set; }

			public bool IsSkype
			{
				get
				{
					return EndPointType == ContactEndpointType.Lync;
				}
			}

			/// <summary>
			/// Sort key: work 1, mobile 2, home 3, other 4, Skype 5, any remaining type 6.
			/// </summary>
			public int OrderIndex
			{
				get
				{
					switch (EndPointType)
					{
						case ContactEndpointType.WorkPhone:
							return 1;
						case ContactEndpointType.MobilePhone:
							return 2;
						case ContactEndpointType.HomePhone:
							return 3;
						case ContactEndpointType.OtherPhone:
							return 4;
						case ContactEndpointType.Lync:
							return 5;
						default:
							return 6;
					}
				}
			}

			public string CallId { get; private set; }

			/// <summary>
			/// Whether this endpoint is the one of the current skype call
			/// </summary>
			public bool HasSkypeCall { get; private set; }

			#region DP's
			public static readonly DependencyProperty HasCallProperty = DependencyProperty.Register("HasCall", typeof(bool), typeof(ItemContext), new UIPropertyMetadata(false));

			public bool HasCall
			{
				get { return (bool)GetValue(HasCallProperty); }
				set { SetValue(HasCallProperty, value); }
			}

			public static System.Windows.Media.BrushConverter brushConverter = new System.Windows.Media.BrushConverter();
			#endregion

			internal void UpdateCallId()
			{
				// Both flags are cleared first, so a call that ended since the last update no
				// longer shows.
				HasCall = false;
				HasSkypeCall = false;
				CallId = CallManager.CallIdFor(Number);
				HasCall = CallId != null;
				// Only numbers containing '@' are matched against Skype calls, with sip: prefixed;
				// a match sets HasCall even when CallManager found no call.
				if (Number.Contains('@') && LyncComManager.GetSkypeCallRemoteUris().Contains("sip:" + Number))
				{
					HasSkypeCall = true;
					HasCall = true;
				}
			}

			public ItemContext(ContactEndpointType endPointType, string number, string displayNumber)
			{
				EndPointType = endPointType;
				Number = number;
				// Inserts a line break before the @ so SIP addresses wrap onto two lines, e.g.
				// name@domain shows as name, then @domain.
				DisplayNumber = displayNumber.Replace("@", "\n@");
				UpdateCallId();
			}

			public void HandleClick()
			{
				// A Skype call is checked before a phone call, and a click starts a new call only
				// when neither exists.
				if (HasSkypeCall)
				{
					LyncComManager.HangupSkypeCall(Number);
				}
				else if (HasCall)
				{
					CallManager.CallHangup(CallId, Satelite.Proxy.GetOutput());
				}
				else
				{
					Call();
				}
			}

			private void Call()
			{
				if (IsSkype)
				{
					var automation = LyncClient.GetAutomation();
					// Starts an audio conversation asynchronously; the callback only completes the
					// operation, and call state is not refreshed here.
					automation.BeginStartConversation(Microsoft.Lync.Model.Extensibility.AutomationModalities.Audio, new string[] { "sip:" + Number }, null, (ar) =>
					{
						automation.EndStartConversation(ar);
					}, null);
				}
				else
				{
					CallManager.CallInitiate(Number);
				}
			}
		}

	}
}
