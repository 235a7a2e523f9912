/*
 * STAND-IN for the host's control library (see README): the plain WinForms controls and the
 * message box the add-ins use.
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

    public static class Win32
    {
        /// <summary>Managed: whether the form of the handle is topmost (no user32 call).</summary>
        public static bool IsWindowTopMost(IntPtr handle)
        {
            var form = Control.FromHandle(handle) as Form;
            return form != null && form.TopMost;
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
