/*
 * Starts the program as a single instance, configures CEF from parsed settings, and runs the
 * feedback form until it closes. A named mutex decides whether this process is the first one; a
 * later instance brings the earlier instance's window forward and exits. Settings are filled by
 * argument parsing before InitializeCef reads them. The CEF manager is disposed in a finally block
 * after the message loop ends. A static constructor hooks assembly resolution so that referenced
 * assemblies can be loaded from embedded manifest resources.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using XSplit.ControlLibrary;
using Extensions = XSplit.ControlLibrary.Extensions;

namespace App.Runtime
{
    internal static partial class Program
    {
        private const String CefVersion = "cef3_2526";

        private const String HostProcessName = "XSplit.xbcbp.exe";

        /// <summary>
        /// Boolean values keyed by the two ConfigKeys passed to the constructor in Main; left null
        /// until Main reaches initialization.
        /// </summary>
        internal static KeyedValues<Boolean> FeatureFlags;

        /// <summary>
        /// String settings keyed by LocalesPath and CefArgument; an entry may be null, which
        /// InitializeCef checks for before using it.
        /// </summary>
        private static KeyedValues<String> Settings;

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        internal static extern Boolean SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Runs before Main, so assemblies are resolved through ResolveAssembly before any code
        /// that needs them is reached.
        /// </summary>
        static Program()
        {
            AppDomain.CurrentDomain.AssemblyResolve += FunctionCache.Instance.ResolveAssembly;
        }

        [STAThread]
        private static void Main(String[] args)
        {
            Boolean createdNew;
            // The mutex is disposed when the using block ends, so the name stays claimed for the
            // whole message loop.
            using (CreateMutex(Application.ProductName, out createdNew))
            {
                if (!createdNew)
                {
                    // If the other process has no main window the handle is zero: no message is
                    // shown and this instance still exits.
                    var mainWnd = FindOtherInstanceWindow();
                    if (mainWnd != IntPtr.Zero)
                    {
                        MessageBox.Show(StringTable.GetString(1386), StringTable.GetString(1449));
                        SetForegroundWindow(mainWnd);
                    }

                    return;
                }

                /* INITIALIZATION */
                FeatureFlags = new KeyedValues<Boolean>(new ConfigKey[] { ConfigKey.SaveCopy, ConfigKey.SaveOnly });
                // Both tables must exist before ParseArguments, which fills them, and before
                // InitializeCef, which reads Settings.
                Settings = new KeyedValues<String>(new ConfigKey[] { ConfigKey.LocalesPath, ConfigKey.CefArgument });

                ParseArguments(args);
                InitializeCef();

                try
                {
                    // <--- Do not "minify" lines below -->
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Thread.CurrentThread.Name = Extensions.frmEx.MainThreadName = StringTable.GetString(1516);
                    Application.Run(new FeedbackForm());
                    // <--- Do not "minify" lines above -->
                }
                finally
                {
                    // Runs even if the form or message loop throws, so the CEF manager is always
                    // disposed once it was initialized.
                    ShutdownCef();
                }
            }
        }

        private static void InitializeCef()
        {
            StringBuilder cmdline = new StringBuilder(StringTable.GetString(1531));

            #region Init arguments
            if (Settings[ConfigKey.CefArgument] is String value)
            {
                // Keeps only the text before the first double quote, so the value cannot end the
                // quoted argument early; for abc"def the appended part is abc.
                String arg = value.Split(new char[] { '"' }, 2, StringSplitOptions.None).FirstOrDefault();

                if (arg != null)
                {
                    cmdline.Append(StringTable.GetString(1861) + arg);
                }
            }

            // Closes the quoted argument after any appended value, whether or not a CefArgument
            // was given.
            cmdline.Append('"');

            var cefPath = Path.Combine(Application.StartupPath, StringTable.GetString(1910));
            var defLocalesPath = Path.GetFullPath(Path.Combine(cefPath, StringTable.GetString(1929)));
            String localesPath = null, customPath = Settings[ConfigKey.LocalesPath];

            if (!String.IsNullOrEmpty(customPath))
            {
                // Relative paths resolve under the CEF folder; an absolute custom path replaces
                // cefPath in Path.Combine.
                String fullCustomPath = Path.GetFullPath(Path.Combine(cefPath, customPath));

                if (File.Exists(fullCustomPath))
                {
                    localesPath = fullCustomPath;
                }
            }

            if (String.IsNullOrEmpty(localesPath))
            {
                // defLocalesPath is already absolute, so Path.Combine returns it unchanged and the
                // check tests that path itself.
                if (File.Exists(Path.Combine(cefPath, defLocalesPath)))
                {
                    localesPath = defLocalesPath;
                }
            }

            // When neither candidate exists, no locales argument is added and CEF runs with its
            // own default.
            if (localesPath != null)
            {
                cmdline.AppendFormat(StringTable.GetString(1962), ArgumentText.Quote(localesPath));
            }
            #endregion

            Overlay.InitCefManager(Overlay.cef_log_severity_t.LOGSEVERITY_DISABLE, cmdline.ToString());
            Overlay.EnsureCEF3Compatibility = true;
            Overlay.CEFSetFocusMode = Overlay.SetFocusMode.LIE_6;
        }

        private static void ShutdownCef()
        {
            Overlay.DisposeCefManager();
        }

        private static Mutex CreateMutex(String name, out Boolean createdNew)
        {
            try
            {
                // Opens with initial ownership; createdNew is false when another process already
                // holds the name.
                return new Mutex(true, name, out createdNew);
            }
            catch (AbandonedMutexException)
            {
                // An abandoned mutex means its earlier owner exited without releasing it; the
                // retry constructs it again and the thread then owns it.
                return new Mutex(true, name, out createdNew);
            }
        }

        private static IntPtr FindOtherInstanceWindow()
        {
            var currentProcess = Process.GetCurrentProcess();
            // Matches on process name only, and returns the first match whose Id differs from this
            // one.
            var processes = Process.GetProcessesByName(currentProcess.ProcessName);
            foreach (var process in processes)
            {
                if (process.Id != currentProcess.Id)
                {
                    return process.MainWindowHandle;
                }
            }

            return IntPtr.Zero;
        }

        private sealed class FirstElementComparer : IEqualityComparer<String[]>
        {
            public FirstElementComparer() { }

            public Boolean Equals(String[] x, String[] y)
            {
                // An array with no elements never equals anything, including itself, although its
                // hash is 0.
                if (x.Length < 1 || y.Length < 1)
                {
                    return false;
                }

                return String.Equals(x[0], y[0], StringComparison.OrdinalIgnoreCase);
            }

            public int GetHashCode(String[] obj)
            {
                if (obj.Length == 0)
                {
                    return 0;
                }

                return StringComparer.OrdinalIgnoreCase.GetHashCode(obj[0]);
            }
        }

        [Serializable]
        private sealed class FunctionCache
        {
            public static readonly FunctionCache Instance = new FunctionCache();

            public FunctionCache() { }

            internal Assembly ResolveAssembly(Object sender, ResolveEventArgs args)
            {
                var name = Assembly.GetExecutingAssembly().FullName.Split(new char[] { ',' })[0] +
                           StringTable.GetString(7616) + new AssemblyName(args.Name).Name + StringTable.GetString(9806);

                // A null stream makes the handler return null, so the runtime falls back to its
                // usual load failure.
                var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
                if (stream == null)
                {
                    return null;
                }

                try
                {
                    // The whole resource is read into one buffer and loaded from memory; the
                    // stream is disposed in the finally block.
                    var buffer = new Byte[stream.Length];
                    stream.Read(buffer, 0, buffer.Length);

                    return Assembly.Load(buffer);
                }
                finally
                {
                    if (stream != null) { stream.Dispose(); }
                }
            }

            internal String GetKeyName(ConfigKey key)
            {
                return ConfigKey.KeyName(key);
            }

            internal Boolean HasColon(String value)
            {
                return value.Contains(':');
            }

            internal String[] SplitOnColon(String value)
            {
                // Splits at the first colon only and drops empty parts: a:b:c gives a and b:c,
                // while :x gives only x, so IsPair is false.
                return value.Split(new Char[] { ':' }, 2, StringSplitOptions.RemoveEmptyEntries);
            }

            internal Boolean IsPair(String[] parts)
            {
                return parts.Length == 2;
            }

            internal Boolean ContainsKnownKey(String[] parts)
            {
                // Compares parts[0] with the name of each Settings key using default,
                // case-sensitive string equality.
                return Program.Settings.Keys.Select(Instance.GetKeyNameForSelect).Contains(parts[0]);
            }

            internal String GetKeyNameForSelect(ConfigKey key)
            {
                return ConfigKey.KeyName(key);
            }
        }
    }
}
