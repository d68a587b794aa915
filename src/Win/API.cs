/*
 * Wraps shell32's taskbar query and user32's window rectangle calls. Each TaskBar property sends
 * its own query, so reading Position, Location and Size makes three calls. RECT and APPBARDATA use
 * sequential layout so they marshal as the Win32 structures passed by reference.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Win
{
    /// <summary>
    /// Win32 calls for the taskbar (shell32) and window positions (user32).
    /// </summary>
    public static class API
    {
        private const uint ABM_GETTASKBARPOS = 5;

        /// <summary>
        /// Values equal the Win32 ABE_ edge constants, since uEdge is read straight into this enum.
        /// </summary>
        public enum ABE : uint
        {
            Left = 0,
            Top = 1,
            Right = 2,
            Bottom = 3
        }

        /// <summary>
        /// Values are the Win32 SWP_ flags and combine with |: IgnoreResize | DoNotActivate is
        /// 0x0011, which moves a window without resizing or activating it.
        /// </summary>
        [Flags]
        public enum SetWindowPosFlags : uint
        {
            IgnoreResize = 0x0001,
            DoNotActivate = 0x0010,
            DoNotChangeOwnerZOrder = 0x0200,
            AsynchronousWindowPosition = 0x4000
        }

        /// <summary>
        /// Right and Bottom lie just past the last pixel, so width is Right minus Left.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public uint uCallbackMessage;
            public ABE uEdge;
            public RECT rc;
            public IntPtr lParam;
        }

        /// <summary>
        /// The shell's taskbar, read anew at each use so that a moved taskbar is followed.
        /// </summary>
        public class TaskBar
        {
            public ABE Position => GetPosition().uEdge;

            public Point Location
            {
                get
                {
                    RECT rc = GetPosition().rc;
                    return new Point(rc.Left, rc.Top);
                }
            }

            public Size Size
            {
                get
                {
                    RECT rc = GetPosition().rc;
                    // Example: a 40-pixel taskbar along the bottom of a 1920 by 1080 screen gives
                    // rc 0, 1040, 1920, 1080, so Location (0, 1040) and Size (1920, 40).
                    return new Size(rc.Right - rc.Left, rc.Bottom - rc.Top);
                }
            }

            private static APPBARDATA GetPosition()
            {
                // cbSize must hold the structure's native size, which Marshal.SizeOf gives.
                APPBARDATA data = new APPBARDATA { cbSize = Marshal.SizeOf(typeof(APPBARDATA)) };
                SHAppBarMessage(ABM_GETTASKBARPOS, ref data);
                return data;
            }
        }

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, SetWindowPosFlags flags);

        [DllImport("shell32.dll")]
        private static extern IntPtr SHAppBarMessage(uint message, ref APPBARDATA data);
    }
}
