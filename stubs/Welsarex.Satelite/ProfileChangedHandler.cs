// Stands in for the phone backend: a line's profile (image, presence) changed. A named delegate keeps
// WPF types out of Proxy's fields.
using System.Windows.Media.Imaging;
using Interfaces;

namespace Welsarex.Satelite
{
    public delegate void ProfileChangedHandler(ISatelite sender, BitmapImage image, AVAILABILITY availability, bool propagateToLync);
}
