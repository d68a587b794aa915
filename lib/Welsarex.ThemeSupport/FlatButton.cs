using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Welsarex.ThemeSupport
{
    /// <summary>
    /// Flat button with a checked state that its Click handler sets. A popup that closes itself
    /// on a click outside it calls SetIgnoreDeadline, so that click, landing on this button, is
    /// ignored instead of reopening the popup.
    /// </summary>
    public class FlatButton : Button
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(FlatButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((FlatButton)d).Background = (bool)e.NewValue ? Brushes.LightBlue : Brushes.Transparent));

        private DateTime _ignoreDeadline;

        public FlatButton()
        {
            Background = Brushes.Transparent;
            BorderThickness = new Thickness(0);
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public bool ShouldIgnore => DateTime.Now < _ignoreDeadline;

        public void SetIgnoreDeadline()
        {
            _ignoreDeadline = DateTime.Now.AddMilliseconds(300);
        }
    }
}
