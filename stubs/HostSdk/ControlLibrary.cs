/*
 * STAND-IN for the host's control library (see README): the plain WinForms controls and the
 * message box the add-ins use, and the button skin.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace XSplit.ControlLibrary
{
    public class BorderlessTextField : TextBox
    {
        public BorderlessTextField()
        {
            BorderStyle = BorderStyle.FixedSingle;
        }
    }

    public class NumericUpDownEx : NumericUpDown
    {
        public NumericUpDownEx()
        {
            Maximum = 1000000;
        }

        /// <summary>Set when the value was typed in rather than set by code.</summary>
        public bool AutoInput { get; set; }
    }

    public class FlowLayoutPanelEx : FlowLayoutPanel, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>A small tip window; no add-in of this project shows one.</summary>
    public class fBalloontip : Form
    {
    }

    /// <summary>Window helpers, managed: no user32 calls.</summary>
    public static class Win32
    {
        public static bool IsWindowTopMost(IntPtr hWnd)
        {
            var form = Control.FromHandle(hWnd) as Form;
            return form != null && form.TopMost;
        }
    }

    public static class Utils
    {
        public static void WriteToDebugView(string message)
        {
            BriviRa.Quamelix.AddinFramework.Utils.WriteToDebugView(message);
        }
    }

    /// <summary>The host's message box: a real dialog, or TestAnswer's answer where a test sets it.</summary>
    public static class frmMessageBox
    {
        /// <summary>Set by tests only: answers each message (given its text) without showing it.</summary>
        public static Func<string, DialogResult> TestAnswer;

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(null, text, caption, buttons, icon);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons? buttons, MessageBoxIcon? icon)
        {
            if (TestAnswer != null)
                return TestAnswer(text);
            return MessageBox.Show(owner, text, caption, buttons ?? MessageBoxButtons.OK, icon ?? MessageBoxIcon.None);
        }
    }
}

namespace RCM
{
    /// <summary>The host's button skin: the buttons keep their plain look here.</summary>
    public class cButton : IDisposable
    {
        public cButton(IntPtr owner)
        {
        }

        public System.Drawing.Image PushbuttonGraphic { get; set; }

        public void Add(IntPtr button)
        {
        }

        public void Remove(IntPtr button)
        {
        }

        public void Dispose()
        {
        }
    }
}

namespace Xsplit.Interop.Broadcast
{
    /// <summary>The host's broadcast interop, imported by 011; nothing of it is used.</summary>
    public static class InteropPlaceholder
    {
    }
}
