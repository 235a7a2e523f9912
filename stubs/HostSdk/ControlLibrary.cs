/*
 * STAND-IN for the host's control library (see README): the plain WinForms controls, the message
 * box, the settings tip window, the button skin and the small helpers the add-ins use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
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

        /// <summary>The lowest value the add-in accepts; below Minimum2 is allowed but warned about.</summary>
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

        /// <summary>The display's horizontal scale; this stand-in draws at 100 percent.</summary>
        public static float DpiScaleX { get { return 1f; } }

        public static void WriteToDebugView(string message, string category)
        {
            BriviRa.Quamelix.AddinFramework.Utils.WriteToDebugView(message, category);
        }

        public static string SafeEscapeDataString(string text)
        {
            return BriviRa.Quamelix.AddinFramework.Utils.SafeEscapeDataString(text);
        }

        public static float DpiScaleY
        {
            get { return 1f; }
        }

        /// <summary>Handles the waiting window messages; true only while the program is exiting.</summary>
        public static bool DoEvents()
        {
            Application.DoEvents();
            return false;
        }

        public static int MakeDWord(int lo, int hi)
        {
            return (hi << 16) | (lo & 0xFFFF);
        }
    }

    /// <summary>Window state read from the managed forms (no user32 under Mono).</summary>
    public static class Win32
    {
        public static bool IsWindowTopMost(IntPtr hWnd)
        {
            var form = Control.FromHandle(hWnd) as Form;
            return form != null && form.TopMost;
        }

        public static string GetWindowText(IntPtr hWnd)
        {
            var control = Control.FromHandle(hWnd);
            return control != null ? control.Text : "";
        }
    }

    public static class WindowWrapper
    {
        public static IntPtr GetActiveWindow()
        {
            var form = Form.ActiveForm;
            return form != null ? form.Handle : IntPtr.Zero;
        }
    }

    /// <summary>
    /// The tip window beside a settings form: the site's name and the resolution, frame rate and
    /// audio bitrate the form is set to.
    /// </summary>
    public class fBalloontip : Form
    {
        public BalloonTipView cBalloonTip;

        /// <summary>Raised when the tip has shown its content, so the owner can take the focus back.</summary>
        public event EventHandler BeforeNavigation;

        /// <param name="resolutionsJson">The selected resolution, e.g. {"key":"720p", "size":"1280 x 720"}.</param>
        public fBalloontip(string menuName, string resolutionsJson, int audioKbps, bool ableToPresent, decimal fps, Form owner)
        {
            cBalloonTip = new BalloonTipView(menuName, audioKbps, ableToPresent) { Dock = DockStyle.Fill };
            cBalloonTip.SetSelectedResolution(resolutionsJson);
            cBalloonTip.SetSelectedFramerate(fps);
            Controls.Add(cBalloonTip);
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(260, 76);
            Owner = owner;
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (BeforeNavigation != null)
                BeforeNavigation(this, EventArgs.Empty);
        }
    }

    public class BalloonTipView : Label
    {
        private readonly string _menuName;
        private readonly int _audioKbps;
        private readonly bool _ableToPresent;
        private string _resolution = "";
        private decimal _fps;

        public BalloonTipView(string menuName, int audioKbps, bool ableToPresent)
        {
            _menuName = menuName;
            _audioKbps = audioKbps;
            _ableToPresent = ableToPresent;
            BackColor = SystemColors.Info;
            BorderStyle = BorderStyle.FixedSingle;
            Padding = new Padding(4);
        }

        /// <param name="resolutionJson">{"key":"720p", "size":"1280 x 720"}</param>
        public void SetSelectedResolution(string resolutionJson)
        {
            var resolution = new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(resolutionJson);
            _resolution = resolution["key"] + " (" + resolution["size"] + ")";
            ShowText();
        }

        public void SetSelectedFramerate(decimal fps)
        {
            _fps = fps;
            ShowText();
        }

        private void ShowText()
        {
            Text = string.Format("Recommended for {0}:\nResolution {1} at {2:0.##} fps\nAudio {3} kbps{4}", _menuName, _resolution, _fps, _audioKbps,
                _ableToPresent ? "" : "\nThis computer may not keep up with this frame rate.");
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
            return Show(owner, text, caption, buttons ?? MessageBoxButtons.OK, icon ?? MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            if (TestAnswer != null)
                return TestAnswer(text);
            return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
        }

        /// <summary>
        /// On the owner's thread; defaultResult is the default button's. The message box cannot rename
        /// its buttons, so buttonTexts ("cancel=Ignore") is shown under the text.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, string buttonTexts, MessageBoxIcon icon, DialogResult defaultResult)
        {
            if (TestAnswer != null)
                return TestAnswer(text);
            var control = owner as Control;
            if (control != null && control.InvokeRequired)
                return (DialogResult)control.Invoke(new Func<DialogResult>(() => Show(owner, text, caption, buttons, buttonTexts, icon, defaultResult)));
            var order = Regex.Matches(buttons.ToString(), "OK|[A-Z][a-z]+").Cast<Match>().Select(m => m.Value).ToList();
            var defaultButton = (MessageBoxDefaultButton)(Math.Max(0, order.IndexOf(defaultResult.ToString())) * (int)MessageBoxDefaultButton.Button2);
            return MessageBox.Show(owner, text + Environment.NewLine + Environment.NewLine + "(" + buttonTexts + ")", caption, buttons, icon, defaultButton);
        }
    }

    /// <summary>
    /// The host's ingest picker: DataSource takes name -> URL, SelectedValue is the chosen URL (""
    /// is the automatic entry). It draws each name itself and measures no pings: the listed
    /// ingests are not contacted; the ping settings are kept as set.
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

        /// <summary>Stops the pings of entries not on screen; none run here.</summary>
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

namespace XSplit.ControlLibrary.Extensions
{
    /// <summary>Runs code on a control's UI thread.</summary>
    public static class frmEx
    {
        /// <summary>The name a program gives its UI thread.</summary>
        public static string MainThreadName { get; set; }

        /// <summary>Posts the action to the control's thread without waiting; there it runs at once.</summary>
        public static void BeginInvokeIfRequired(Control control, Action action)
        {
            if (control.InvokeRequired)
                control.BeginInvoke(action);
            else
                action();
        }

        public static void InvokeIfRequired(Control control, Action action)
        {
            if (control.InvokeRequired)
                control.Invoke(action);
            else
                action();
        }

        /// <summary>As InvokeIfRequired, but a disposed control runs nothing.</summary>
        public static void InvokeIfRequired2(Control control, Action action)
        {
            if (!control.IsDisposed)
                InvokeIfRequired(control, action);
        }
    }

    public static class ControlLibraryExtensions
    {
        /// <summary>A copy of the image at the size (keepAspect: within it, the proportions kept).</summary>
        public static Image ResizeImage(this Image image, Size size, bool keepAspect)
        {
            if (keepAspect)
            {
                var scale = Math.Min((float)size.Width / image.Width, (float)size.Height / image.Height);
                size = new Size(Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)));
            }
            var result = new Bitmap(size.Width, size.Height);
            using (var graphics = Graphics.FromImage(result))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(image, 0, 0, size.Width, size.Height);
            }
            return result;
        }

        /// <summary>The MIME type of the image's format; image/png for an image made in memory.</summary>
        public static string GetMimeType(this Image image)
        {
            var codec = ImageCodecInfo.GetImageDecoders().FirstOrDefault(c => c.FormatID == image.RawFormat.Guid);
            return codec != null ? codec.MimeType : "image/png";
        }

        public static void WriteToDebugView(this string message, string category)
        {
            Utils.WriteToDebugView(message, category);
        }

        /// <summary>"key{kvSep}value" for each of keys that the dictionary holds, joined by pairSep.</summary>
        public static string ToStringSortedParams(this IDictionary<string, string> parameters, string pairSep, string kvSep, IEnumerable<string> keys)
        {
            return string.Join(pairSep, keys.Where(parameters.ContainsKey).Select(k => k + kvSep + parameters[k]));
        }
    }
}

namespace XSplit.ControlLibrary.CefLibrary
{
    /// <summary>Placeholder: the browser engine's library is not part of this stand-in.</summary>
    public static class CefLibraryPlaceholder
    {
    }
}

namespace XSplit.Localization
{
    public static class Localize
    {
        private static readonly Localizer _localizer = new Localizer();

        public static Localizer Localizer
        {
            get { return _localizer; }
        }
    }

    /// <summary>The host's language: English here.</summary>
    public class Localizer
    {
        /// <summary>The culture code the host's pages use.</summary>
        public string CultureJS
        {
            get { return "en-US"; }
        }
    }
}

namespace XSplit.Localization.Extensions
{
    public static class LocalizationExtensions
    {
        /// <summary>e.g. "1 d 2 h 5 min", with seconds when asked ("2 h 5 min 30 s").</summary>
        public static string ToLocalizedString(this TimeSpan time, Localizer localizer, bool withSeconds)
        {
            var parts = new List<string>();
            if (time.Days != 0) parts.Add(time.Days + " d");
            if (time.Hours != 0) parts.Add(time.Hours + " h");
            if (time.Minutes != 0 || parts.Count == 0 && !withSeconds) parts.Add(time.Minutes + " min");
            if (withSeconds) parts.Add(time.Seconds + " s");
            return string.Join(" ", parts);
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
    /// <summary>The host's broadcast interop, imported by YouTubeLive; nothing of it is used.</summary>
    public static class InteropPlaceholder
    {
    }
}
