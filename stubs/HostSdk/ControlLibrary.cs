/*
 * STAND-IN for the host's control library (see README): the plain WinForms controls and the
 * message box the add-ins use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace XSplit.ControlLibrary
{
    public class BorderlessTextField : TextBox
    {
        public BorderlessTextField()
        {
            BorderStyle = BorderStyle.FixedSingle;
        }

        /// <summary>Raises Validating, then Validated unless cancelled; false when cancelled.</summary>
        public bool Validate()
        {
            var e = new CancelEventArgs();
            OnValidating(e);
            if (!e.Cancel)
                OnValidated(EventArgs.Empty);
            return !e.Cancel;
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
        /// <summary>The lowest value the form accepts; the box itself still goes to Minimum.</summary>
        public decimal Minimum2 { get; set; }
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
            return Show(owner, text, caption, buttons ?? MessageBoxButtons.OK, icon ?? MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            if (TestAnswer != null)
                return TestAnswer(text);
            return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
        }
    }
}

namespace XSplit.ControlLibrary
{
    /// <summary>
    /// The host's server list: DataSource takes name -> URL, SelectedValue is the chosen URL ("" is
    /// the automatic entry). It draws each name itself; the ping settings are kept, no pings run.
    /// </summary>
    public class ComboBoxPing : ComboBox
    {
        private IDictionary<string, string> _servers = new Dictionary<string, string>();

        public bool AutoAdjustItemHeight { get; set; }
        public ushort PingInterval { get; set; }
        public ushort PingMaxSamples { get; set; }
        public ushort PingTimeout { get; set; }
        public Color SeparatorColor { get; set; }
        public int SeparatorMargin { get; set; }
        public int SeparatorWidth { get; set; }
        public DashStyle SeparatorStyle { get; set; }

        public new object DataSource
        {
            get { return _servers; }
            set
            {
                _servers = (IDictionary<string, string>)value ?? new Dictionary<string, string>();
                Items.Clear();
                Items.AddRange(_servers.Keys.ToArray<object>());
            }
        }

        /// <summary>The chosen server's URL, null when none; setting a URL no server has chooses none.</summary>
        public new string SelectedValue
        {
            get { return SelectedItem == null ? null : _servers[(string)SelectedItem]; }
            set { SelectedItem = _servers.FirstOrDefault(s => s.Value == value).Key; }
        }

        public void killHiddenPings()
        {
        }

        public void ResumeHiddenPings()
        {
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            e.ItemHeight = Font.Height + 4;
            base.OnMeasureItem(e);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
                TextRenderer.DrawText(e.Graphics, (string)Items[e.Index], Font, e.Bounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }
}
