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

        public static DialogResult Show(IWin32Window owner, string text, string caption)
        {
            return Show(owner, text, caption, null, null);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons? buttons, MessageBoxIcon? icon)
        {
            if (TestAnswer != null)
                return TestAnswer(text);
            return MessageBox.Show(owner, text, caption, buttons ?? MessageBoxButtons.OK, icon ?? MessageBoxIcon.None);
        }
    }

    public static class Win32
    {
        /// <summary>Whether the window is a form kept on top; no user32 call.</summary>
        public static bool IsWindowTopMost(IntPtr handle)
        {
            var form = Control.FromHandle(handle) as Form;
            return form != null && form.TopMost;
        }
    }

    /// <summary>
    /// The host's ingest picker. DataSource takes a name -> URL dictionary and SelectedValue is the
    /// chosen URL. It measures no pings: the listed ingests are not contacted; the ping settings are
    /// kept as set.
    /// </summary>
    public class ComboBoxPing : ComboBox
    {
        private class Entry
        {
            public string Name, Url;

            public override string ToString()
            {
                return Name;
            }
        }

        private object _dataSource;

        public bool AutoAdjustItemHeight { get; set; }
        public ushort PingInterval { get; set; }
        public ushort PingMaxSamples { get; set; }
        public ushort PingTimeout { get; set; }
        public Color SeparatorColor { get; set; }
        public int SeparatorMargin { get; set; }
        public int SeparatorWidth { get; set; }
        public DashStyle SeparatorStyle { get; set; }

        /// <summary>Stops the pings of entries not on screen; none run here.</summary>
        public void killHiddenPings()
        {
        }

        public new object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                Items.Clear();
                var ingests = value as IDictionary<string, string>;
                if (ingests != null)
                    Items.AddRange(ingests.Select(i => (object)new Entry { Name = i.Key, Url = i.Value }).ToArray());
            }
        }

        /// <summary>The chosen entry's URL (null when none); setting it chooses the entry with that URL.</summary>
        public new string SelectedValue
        {
            get { return SelectedItem is Entry ? ((Entry)SelectedItem).Url : null; }
            set { SelectedIndex = Items.Cast<Entry>().ToList().FindIndex(e => e.Url == value); }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
                TextRenderer.DrawText(e.Graphics, Items[e.Index].ToString(), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }
}

namespace XSplit.ControlLibrary.Extensions
{
    public static class ControlLibraryExtensions
    {
        /// <summary>"key{kvSep}value" for each of keys that the dictionary holds, joined by pairSep.</summary>
        public static string ToStringSortedParams(this IDictionary<string, string> parameters, string pairSep, string kvSep, IEnumerable<string> keys)
        {
            return string.Join(pairSep, keys.Where(parameters.ContainsKey).Select(k => k + kvSep + parameters[k]));
        }
    }
}
