using System.Windows;

namespace Welsarex.ThemeSupport
{
    /// <summary>
    /// Base of the program's themed windows.
    /// </summary>
    public class BaseWindow : Window
    {
    }
}
