/*
 * Code-behind for a notification control whose flat buttons carry their payload in Tag, plus a
 * converter that collapses elements bound to null or blank strings.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Welsarex.ThemeSupport;

namespace Welsarex.Lync.CI.Manager.Windows.Controls
{
	/// <summary>
	/// Interaction logic for ucNotificationMessage.xaml
	/// </summary>
	public partial class ucNotificationMessage : UserControl
	{
		public ucNotificationMessage()
		{
			InitializeComponent();
		}

		private void FlatButton_Click(object sender, RoutedEventArgs e)
		{
			var btn = sender as FlatButton;
			if (btn?.Tag is NotificationMessage.ButtonInfo bi) 
			{
				// The button's own action runs first, then its message is told about the click.
				bi.Action?.Invoke();
				bi.Message.OnButtonClicked();
			}
		}

		private void btnLink_Click(object sender, RoutedEventArgs e)
		{
			var link = (sender as FlatButton)?.Tag.ToString();
			// Blank links are ignored; otherwise the text is handed to Process.Start as a file
			// name or URL.
			if (string.IsNullOrWhiteSpace(link)) return;
			Process.Start(new ProcessStartInfo(link));
		}
	}

	public class NullIsInvisible : System.Windows.Data.IValueConverter
	{
		public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return string.IsNullOrWhiteSpace(value as string) ? Visibility.Collapsed : Visibility.Visible;
		}

		public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value;
		}
	}
}
