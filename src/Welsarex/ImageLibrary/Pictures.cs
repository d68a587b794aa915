using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Welsarex.ImageLibrary
{
    /// <summary>
    /// Every icon is a blank, transparent 1x1 image.
    /// </summary>
    public static class Pictures
    {
        public static ImageSource GetIcon(string name)
        {
            return BitmapSource.Create(1, 1, 96, 96, PixelFormats.Bgra32, null, new byte[4], 4);
        }
    }
}
