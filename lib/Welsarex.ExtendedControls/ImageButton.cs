using System.Windows.Controls;

namespace Welsarex.ExtendedControls
{
    /// <summary>
    /// A button for an image; no art ships with the program, so it shows its content only.
    /// </summary>
    public class ImageButton : Button
    {
    }
}
