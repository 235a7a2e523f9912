/*
 * Exposes two user32.dll functions to managed code through P/Invoke: one releases the mouse
 * capture and the other sends a message to a window.
 */
using System;
using System.Runtime.InteropServices;

namespace App.Runtime
{
    internal static class WindowNative
    {
        internal static class User32
        {
            [DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
            internal static extern bool ReleaseCapture();

            /// <summary>
            /// SendMessage waits until the target window has handled the message, and what the
            /// returned value means depends on msg.
            /// </summary>
            [DllImport("user32.dll", EntryPoint = "SendMessage")]
            internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        }
    }
}
