using System;
using System.Runtime.InteropServices;

namespace App.Runtime
{
    internal static class WindowNative
    {
        internal static class II
        {
            [DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
            internal static extern bool S();

            [DllImport("user32.dll", EntryPoint = "SendMessage")]
            internal static extern IntPtr Q(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        }
    }
}
