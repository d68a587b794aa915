/*
 * WPF converter that turns a bound bool into Visible or Collapsed, and inverts the result when
 * Negate is set.
 */
using System;
using System.Windows;

namespace Welsarex.Lync.CI.Manager.Windows.Controls
{
	public class BoolToVis : System.Windows.Data.IValueConverter
	{
		public bool Negate { get; set; }

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Null or non-bool input counts as false, so with Negate set it becomes Visible.
			var visible = value as bool? == true;
			if (Negate) visible = !visible;
			return visible ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value;
		}
	}


}
