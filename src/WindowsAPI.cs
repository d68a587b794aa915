/*
 * Gathers user32 calls and constants for window styles, foreground, cursor position and placement.
 * HideFromAltTab rewrites the window's extended style in one read-modify-write, and
 * WINDOWPLACEMENT's helpers act only on normalPosition, the restored rectangle.
 */
using System;
using System.Runtime.InteropServices;

namespace Welsarex.Lync.CI.Manager
{
    /// <summary>
    /// Win32 (user32) calls and structures used by the windows.
    /// </summary>
    public static class WindowsAPI
    {
        public const int GWL_EXSTYLE = -20;
        /// <summary>
        /// Public for callers; set together in the extended style, these two make a window layered
        /// and let mouse input pass through it.
        /// </summary>
        public const int WS_EX_TRANSPARENT = 0x20;
        public const int WS_EX_LAYERED = 0x80000;
        private const int WS_EX_TOOLWINDOW = 0x80;
        private const int WS_EX_APPWINDOW = 0x40000;

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// Win32 WINDOWPLACEMENT; its public fields are what XmlSerializer stores.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPLACEMENT
        {
            public int length;
            public int flags;
            public int showCmd;
            public POINT minPosition;
            public POINT maxPosition;
            public Win.API.RECT normalPosition;

            public void AdjustWidth(int minimum)
            {
                // Example: Left 100, Right 250 and minimum 200 move Right to 300, while a Right of
                // 400 stays; Left never moves.
                normalPosition.Right = Math.Max(normalPosition.Right, normalPosition.Left + minimum);
            }

            public void AdjustHeight(int minimum)
            {
                normalPosition.Bottom = Math.Max(normalPosition.Bottom, normalPosition.Top + minimum);
            }

            public bool IsZeroSize()
            {
                // True when width or height is exactly zero, such as Left 100 and Right 100; a
                // negative size gives false.
                return normalPosition.Right == normalPosition.Left || normalPosition.Bottom == normalPosition.Top;
            }
        }

        /// <summary>
        /// Makes the window a tool window, which Alt+Tab does not list.
        /// </summary>
        public static void HideFromAltTab(IntPtr hWnd)
        {
            // Example: an extended style of 0x40000 becomes 0x80; the int result is widened to
            // IntPtr for SetWindowLong.
            SetWindowLong(hWnd, GWL_EXSTYLE, (IntPtr)((GetWindowLong(hWnd, GWL_EXSTYLE) | WS_EX_TOOLWINDOW) & ~WS_EX_APPWINDOW));
        }

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32.dll")]
        public static extern IntPtr SetWindowLong(IntPtr hWnd, int index, IntPtr newLong);

        /// <summary>
        /// Fills point with the cursor position in screen coordinates.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(ref POINT point);
    }
}
