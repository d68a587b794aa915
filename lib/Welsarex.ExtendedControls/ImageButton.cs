using System.Windows.Controls;

namespace Welsarex.ExtendedControls
{
    /// <summary>
    /// A button for an image; it shows its content.
    /// </summary>
    public class ImageButton : Button
    {
    }
}
