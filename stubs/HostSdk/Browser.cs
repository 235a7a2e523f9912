/*
 * STAND-IN for the host's browser forms (see README). No browser engine runs here: a form's page
 * is never loaded and runs no script. Navigate() reports the page as loaded at once, the page
 * calls the form would get arrive through ProcessJSCall, and the callbacks the form sends to its
 * page are recorded. A form with no controls of its own shows, in place of its page, a plain
 * panel: the callbacks received so far and a line where the user types a page call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace XSplit.ControlLibrary
{
    /// <summary>The browser surface of a form.</summary>
    public class Overlay
    {
        private static SynchronizationContext _context;

        /// <summary>The UI thread's context, taken on first use there.</summary>
        public static SynchronizationContext Context
        {
            get { return _context ?? (_context = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext()); }
        }

        public enum cef_log_severity_t { LOGSEVERITY_DISABLE }

        public enum SetFocusMode { LIE_6 }

        public static bool EnsureCEF3Compatibility { set { } }

        public static SetFocusMode CEFSetFocusMode { set { } }

        /// <summary>Starts the browser engine with its command line: there is none to start here.</summary>
        public static void InitCefManager(cef_log_severity_t severity, string commandLine)
        {
        }

        public static void DisposeCefManager()
        {
        }
    }

    public class CefForm : Form
    {
        private readonly Overlay _overlay = new Overlay();
        private readonly List<KeyValuePair<string, string>> _callbacks = new List<KeyValuePair<string, string>>();
        private TextBox _callbackList;

        /// <summary>The page the form shows.</summary>
        protected string _url;

        public static bool DevDebug { get; set; }

        /// <summary>Comma-separated names of the form's functions the page may call.</summary>
        public string ExternalFunctions { get; set; }

        /// <summary>The callbacks sent to the page so far (name, payload).</summary>
        public List<KeyValuePair<string, string>> Callbacks
        {
            get { lock (_callbacks) return _callbacks.ToList(); }
        }

        /// <summary>Loads _url: with no engine, the page counts as loaded at once.</summary>
        protected void Navigate()
        {
            OnLoadEnd(_overlay, _url);
        }

        protected virtual void OnLoadEnd(Overlay o, string url)
        {
        }

        /// <summary>A call of the page: the method's name, the page's callback and a query string.</summary>
        protected virtual void ProcessJSCall(string method, string callback, string param)
        {
        }

        /// <summary>Sends a callback to the page; recorded (and listed on the panel), nothing after the form is closed.</summary>
        public void ProcessJSCallback(string name, string payload, bool devDebug = false)
        {
            if (IsDisposed)
                return;
            lock (_callbacks)
                _callbacks.Add(new KeyValuePair<string, string>(name, payload));
            if (_callbackList != null && IsHandleCreated)
                BeginInvoke(new Action(ShowCallbacks));
        }

        /// <summary>For tests: a call of the page (method, its callback, its parameters as a query string).</summary>
        public void SimulateJSCall(string method, string callback, string param)
        {
            ProcessJSCall(method, callback, param ?? "");
        }

        /// <summary>A form that has no controls of its own shows the panel in place of its page.</summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Controls.Count == 0)
                ShowPanel();
        }

        /// <summary>
        /// The panel: the callbacks the page received, and a line for a page call, its method, a
        /// space and its parameters as a query string (e.g. "close-dialog" or
        /// "place-lookup q=town"), handed to ProcessJSCall with Call or Enter.
        /// </summary>
        private void ShowPanel()
        {
            var info = new Label { Dock = DockStyle.Top, Height = 32, UseMnemonic = false, Text = "No browser runs here, so this page is not shown: " + _url + "\nCallbacks the page received:" };
            _callbackList = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            var hint = new Label { Dock = DockStyle.Bottom, Height = 18, Text = "A call of the page: its method, a space, then its parameters as a query string" };
            var line = new Panel { Dock = DockStyle.Bottom, Height = 24 };
            var call = new TextBox { Dock = DockStyle.Fill };
            var button = new Button { Dock = DockStyle.Right, Text = "Call" };
            button.Click += (s, e) =>
            {
                var text = call.Text.Trim();
                var space = text.IndexOf(' ');
                ProcessJSCall(space < 0 ? text : text.Substring(0, space), "", space < 0 ? "" : text.Substring(space + 1).Trim());
            };
            line.Controls.AddRange(new Control[] { call, button });
            Controls.AddRange(new Control[] { _callbackList, info, hint, line });
            AcceptButton = button;
            ShowCallbacks();
        }

        private void ShowCallbacks()
        {
            if (_callbackList.IsDisposed)
                return;
            _callbackList.Text = string.Join("\r\n", Callbacks.Select(c => c.Key + ": " + c.Value));
            _callbackList.Select(_callbackList.TextLength, 0);
            _callbackList.ScrollToCaret();
        }

        public virtual void SetInitSize(int clientWidth, int clientHeight)
        {
            ClientSize = new Size(clientWidth, clientHeight);
        }

        /// <summary>Resizes the browser surface to the form: nothing to resize here.</summary>
        public void CefResize(int width, int height, bool a, bool b)
        {
        }
    }

    /// <summary>A form that shows one page, whose calls come through ProcessJSCall.</summary>
    public class BrowserForm : CefForm
    {
        public BrowserForm(string pageOrUrl)
        {
            _url = pageOrUrl;
        }

        /// <summary>The page; setting it loads it again.</summary>
        public string Url
        {
            get { return _url; }
            set
            {
                _url = value;
                Navigate();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Navigate();
        }

        /// <summary>Raises an event in the page: recorded as a callback with no payload.</summary>
        protected void RaiseJSEvent(string name)
        {
            ProcessJSCallback(name, null);
        }

        /// <summary>A page call the form does not handle itself (its name in lower case).</summary>
        protected virtual void ProcessOtherJSCall(string lowerName, string param)
        {
        }
    }

    public static class CefControl
    {
        /// <summary>
        /// The embedded resource whose name ends in name: its text, or with extract a file:// address
        /// of a copy in the temporary folder; null when the assembly has none.
        /// </summary>
        public static string GetResourceFileContent(Assembly assembly, string name, bool extract)
        {
            var resource = assembly.GetManifestResourceNames().FirstOrDefault(r => r.EndsWith(name, StringComparison.OrdinalIgnoreCase));
            if (resource == null)
                return null;
            using (var stream = assembly.GetManifestResourceStream(resource))
            {
                if (!extract)
                    using (var reader = new StreamReader(stream))
                        return reader.ReadToEnd();
                var file = Path.Combine(Path.GetTempPath(), assembly.GetName().Name + "-" + name);
                using (var copy = File.Create(file))
                    stream.CopyTo(copy);
                return new Uri(file).AbsoluteUri;
            }
        }
    }
}
