using System;
using System.Runtime.InteropServices;

namespace Jalmetec.App
{
    /// <summary>
    /// Drops the icons that ended processes left in the notification area: Windows removes such an
    /// icon only when the mouse passes over it, so a mouse move is sent over every point of the
    /// notification area and of its overflow window.
    /// </summary>
    internal static class SystemTrayUpdater
    {
        private const uint WM_MOUSEMOVE = 0x0200;

        public static void Refresh()
        {
            var notifyArea = FindWindowEx(FindWindowEx(FindWindowEx(FindWindow("Shell_TrayWnd", null), IntPtr.Zero, "TrayNotifyWnd", null),
                IntPtr.Zero, "SysPager", null), IntPtr.Zero, "ToolbarWindow32", null);
            MoveMouseOver(notifyArea);
            MoveMouseOver(FindWindowEx(FindWindow("NotifyIconOverflowWindow", null), IntPtr.Zero, "ToolbarWindow32", null));
        }

        private static void MoveMouseOver(IntPtr window)
        {
            if (window == IntPtr.Zero || !GetClientRect(window, out var rect))
            {
                return;
            }

            for (var x = 0; x < rect.Right; x += 5)
            {
                for (var y = 0; y < rect.Bottom; y += 5)
                {
                    SendMessage(window, WM_MOUSEMOVE, IntPtr.Zero, (IntPtr)((y << 16) + x));
                }
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowName);

        [DllImport("user32.dll")]
        private static extern bool GetClientRect(IntPtr window, out RECT rect);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr window, uint message, IntPtr wParam, IntPtr lParam);
    }
}
