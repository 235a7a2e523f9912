/*
 * STAND-IN for the host's second control library (see README), the one the Twitch add-in imports:
 * the same controls and message box as XSplit.ControlLibrary under its own names.
 */
using System;
using System.Windows.Forms;

namespace QuameLix.ControlLibrary
{
    public class ComboBoxPing : XSplit.ControlLibrary.ComboBoxPing
    {
    }

    public class BorderlessTextField : XSplit.ControlLibrary.BorderlessTextField
    {
    }

    /// <summary>The host's message box; tests answer it through XSplit.ControlLibrary.frmMessageBox.TestAnswer.</summary>
    public static class frmMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return XSplit.ControlLibrary.frmMessageBox.Show(text, caption, buttons, icon);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return XSplit.ControlLibrary.frmMessageBox.Show(owner, text, caption, buttons, icon);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return XSplit.ControlLibrary.frmMessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
        }
    }

    public static class Win32
    {
        public static bool IsWindowTopMost(IntPtr hWnd)
        {
            return XSplit.ControlLibrary.Win32.IsWindowTopMost(hWnd);
        }
    }

    public static class Utils
    {
        public static float DpiScaleX
        {
            get { return XSplit.ControlLibrary.Utils.DpiScaleX; }
        }
    }
}

namespace QuameLix.ControlLibrary.Extensions
{
    public static class ControlExtensions
    {
        /// <summary>Runs the action on the control's thread, waiting for it.</summary>
        public static void InvokeIfRequired(this Control control, Action action)
        {
            XSplit.ControlLibrary.Extensions.frmEx.InvokeIfRequired(control, action);
        }
    }
}
