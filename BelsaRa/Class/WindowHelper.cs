/*
 * Native window helpers for the borderless windows: the hit-test codes that WndProc answers, the
 * window rectangle, and the maximized size that keeps the taskbar visible.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace BelsaRa.Class
{
    /// <summary>
    /// Four ints in sequential layout match the native rectangle that GetMonitorInfo fills inside
    /// MONITORINFO.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    public static class WindowConstants
    {
        /// <summary>
        /// Win32 hit-test codes: 1 is the client area, the others are the side edges and corners
        /// that let a borderless window be resized.
        /// </summary>
        public enum HitTestValues
        {
            HTCLIENT = 1,
            HTLEFT = 10,
            HTRIGHT = 11,
            HTTOPLEFT = 13,
            HTTOPRIGHT = 14,
            HTBOTTOMLEFT = 16,
            HTBOTTOMRIGHT = 17
        }
    }

    public static class WindowHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// Field order and sequential layout must match the native structure, since lParam is
        /// copied into it and written back byte for byte.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MONITORINFO
        {
            /// <summary>
            /// GetMonitorInfo needs cbSize set to the structure's size before the call, which is
            /// done where the structure is created.
            /// </summary>
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }

        /// <summary>
        /// With this flag, a window that lies off every monitor still gets the nearest one rather
        /// than a zero handle.
        /// </summary>
        private const int MONITOR_DEFAULTTONEAREST = 2;

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, int flags);

        [DllImport("user32.dll")]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

        /// <summary>
        /// Answers WM_GETMINMAXINFO: a maximized window fills the work area of its monitor, and
        /// the window's minimum size is kept.
        /// </summary>
        public static void GetMinMaxInfo(Window window, IntPtr hwnd, IntPtr lParam)
        {
            // The native structure is copied into a managed value; edits take effect only once it
            // is written back into lParam.
            var mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            if (monitor != IntPtr.Zero)
            {
                var info = new MONITORINFO { cbSize = Marshal.SizeOf(typeof(MONITORINFO)) };
                GetMonitorInfo(monitor, ref info);
                // The maximized position is relative to the monitor's corner: with a 40-pixel
                // taskbar on the left, rcWork.Left 40 minus rcMonitor.Left 0 gives X 40.
                mmi.ptMaxPosition.X = info.rcWork.Left - info.rcMonitor.Left;
                mmi.ptMaxPosition.Y = info.rcWork.Top - info.rcMonitor.Top;
                // A 1920 by 1080 monitor with a 40-pixel taskbar at the bottom has a work area of
                // 0 to 1040 in height, so the maximized size is 1920 by 1040.
                mmi.ptMaxSize.X = info.rcWork.Right - info.rcWork.Left;
                mmi.ptMaxSize.Y = info.rcWork.Bottom - info.rcWork.Top;
                // The casts to int drop any fraction of the window's minimum size.
                mmi.ptMinTrackSize.X = (int)window.MinWidth;
                mmi.ptMinTrackSize.Y = (int)window.MinHeight;
            }
            // If no monitor was found, the structure goes back unchanged.
            Marshal.StructureToPtr(mmi, lParam, true);
        }
    }
}
