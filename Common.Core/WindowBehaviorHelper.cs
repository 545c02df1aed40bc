/*
 * Hooks a window's message processing so that when Windows asks for maximise bounds
 * (WM_GETMINMAXINFO), the answer is the work area of the monitor nearest the window.
 * RepairBehavior is called once. It adds the hook immediately if the window already has a native
 * handle, or defers it to SourceInitialized. WndProc reads the MINMAXINFO that lParam points at,
 * rewrites the maximised position and size, and writes it back in place.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Common.Core
{
    /// <summary>
    /// Makes a window without a system title bar maximise to the work area, leaving the taskbar visible.
    /// </summary>
    public class WindowBehaviorHelper
    {
        private const int WmGetMinMaxInfo = 0x0024;
        private const uint MonitorDefaultToNearest = 2;
        private readonly Window window;

        /// <summary>
        /// Creates the helper for a window.
        /// </summary>
        public WindowBehaviorHelper(Window window)
        {
            this.window = window;
        }

        /// <summary>
        /// Hooks WM_GETMINMAXINFO now, or once the window has a handle.
        /// </summary>
        public void RepairBehavior()
        {
            // A window that has not yet been shown has no native handle, so HwndSource cannot be
            // obtained until SourceInitialized fires.
            if (new WindowInteropHelper(window).Handle != IntPtr.Zero)
            {
                AddHook();
            }
            else
            {
                window.SourceInitialized += (s, e) => AddHook();
            }
        }

        private void AddHook()
        {
            HwndSource.FromHwnd(new WindowInteropHelper(window).Handle).AddHook(WndProc);
        }

        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WmGetMinMaxInfo)
            {
                // GetMonitorInfo requires Size to be set to the struct size before the call.
                MonitorInfo info = new MonitorInfo { Size = Marshal.SizeOf(typeof(MonitorInfo)) };
                if (GetMonitorInfo(MonitorFromWindow(hwnd, MonitorDefaultToNearest), ref info))
                {
                    MinMaxInfo mmi = (MinMaxInfo)Marshal.PtrToStructure(lParam, typeof(MinMaxInfo));
                    // MaxPosition is relative to the monitor's origin. For example, with a
                    // 40-pixel taskbar on the left of a monitor at left 0, Work.Left is 40 and X
                    // becomes 40.
                    mmi.MaxPosition.X = info.Work.Left - info.Monitor.Left;
                    mmi.MaxPosition.Y = info.Work.Top - info.Monitor.Top;
                    // For a work area spanning 0..1920 by 0..1040, the maximised size is 1920 by
                    // 1040.
                    mmi.MaxSize.X = info.Work.Right - info.Work.Left;
                    mmi.MaxSize.Y = info.Work.Bottom - info.Work.Top;
                    Marshal.StructureToPtr(mmi, lParam, true);
                }
            }
            // handled is left false, so other handlers and default processing still see the
            // message.
            return IntPtr.Zero;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint flags);

        [DllImport("user32.dll")]
        private static extern bool GetMonitorInfo(IntPtr monitor, ref MonitorInfo info);

        [StructLayout(LayoutKind.Sequential)]
        private struct Point
        {
            public int X, Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MinMaxInfo
        {
            public Point Reserved, MaxSize, MaxPosition, MinTrackSize, MaxTrackSize;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct Rect
        {
            public int Left, Top, Right, Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MonitorInfo
        {
            public int Size;
            public Rect Monitor, Work;
            public uint Flags;
        }
    }
}
