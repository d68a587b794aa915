/*
 * Draws a filled circle coloured by a Lync contact's availability. Setting ContactUri runs Follow
 * through the property callback, and Follow moves the ContactInformationChanged subscription from
 * the old contact to the one the client's ContactManager returns, then requests a redraw.
 * Availability changes queue a redraw on the control's Dispatcher, and OnRender reads the
 * availability afresh on every draw, mapping it to a brush through GetBrush.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Lync.Model;

namespace Welsarex.ExtendedControls
{
    /// <summary>
    /// A small coloured dot showing the Lync availability of the contact ContactUri names.
    /// </summary>
    public class PresenceIndicator : Control
    {
        /// <summary>
        /// WPF calls this callback only when the value actually changes, so setting the same URI
        /// again does not look the contact up again.
        /// </summary>
        public static readonly DependencyProperty ContactUriProperty = DependencyProperty.Register("ContactUri", typeof(string), typeof(PresenceIndicator),
            new PropertyMetadata(null, (d, e) => ((PresenceIndicator)d).Follow((string)e.NewValue)));

        private Contact _contact;

        public PresenceIndicator()
        {
            // These are only defaults; OnRender takes the smaller of the actual width and height,
            // so a non-square control still draws a circle.
            Width = 10;
            Height = 10;
        }

        public string ContactUri
        {
            get { return (string)GetValue(ContactUriProperty); }
            set { SetValue(ContactUriProperty, value); }
        }

        private void Follow(string uri)
        {
            if (_contact != null)
            {
                // Unsubscribing first stops the previous contact from redrawing this control, and
                // its event no longer holds a reference to it.
                _contact.ContactInformationChanged -= Contact_ContactInformationChanged;
            }
            // A null or empty URI clears the contact, which draws the gray None dot.
            _contact = string.IsNullOrEmpty(uri) ? null : LyncClient.GetClient().ContactManager.GetContactByUri(uri);
            if (_contact != null)
            {
                _contact.ContactInformationChanged += Contact_ContactInformationChanged;
            }
            InvalidateVisual();
        }

        private void Contact_ContactInformationChanged(object sender, ContactInformationChangedEventArgs e)
        {
            if (e.ChangedContactInformation.Contains(ContactInformationType.Availability))
            {
                // Other changes, such as a new display name, are ignored; InvalidateVisual must
                // run on the control's thread, so BeginInvoke posts it there without blocking the
                // thread that raised the event.
                Dispatcher.BeginInvoke(new Action(InvalidateVisual));
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Example: a 10 by 16 control gives radius 5 centred at (5, 8).
            var availability = _contact == null ? ContactAvailability.None : (ContactAvailability)_contact.GetContactInformation(ContactInformationType.Availability);
            double radius = Math.Min(ActualWidth, ActualHeight) / 2;
            drawingContext.DrawEllipse(GetBrush(availability), null, new Point(ActualWidth / 2, ActualHeight / 2), radius, radius);
        }

        private static Brush GetBrush(ContactAvailability availability)
        {
            // Any value not listed, including None when no contact is followed, draws light gray.
            switch (availability)
            {
                case ContactAvailability.Free:
                case ContactAvailability.FreeIdle:
                    return Brushes.LimeGreen;
                case ContactAvailability.Busy:
                case ContactAvailability.BusyIdle:
                    return Brushes.Red;
                case ContactAvailability.DoNotDisturb:
                    return Brushes.DarkRed;
                case ContactAvailability.TemporarilyAway:
                case ContactAvailability.Away:
                    return Brushes.Gold;
                default:
                    return Brushes.LightGray;
            }
        }
    }
}
