/*
 * STAND-IN for the host program's add-in side (see README): finds the add-ins' properties forms,
 * builds them the way the host does, and keeps channels and add-in data in one file under the
 * user's application-data folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using BriviRa.Quamelix.AddinFramework;

namespace Host
{
    /// <summary>A stored channel and the properties form (add-in type) it belongs to.</summary>
    public class StoredChannel
    {
        public string Addin { get; set; }
        public Channel Channel { get; set; }
    }

    public class HostData
    {
        public List<StoredChannel> Channels { get; set; } = new List<StoredChannel>();
        public Dictionary<string, string> ShareData { get; set; } = new Dictionary<string, string>();
    }

    public class AddinHost : IAddinHost
    {
        private readonly string _dataPath;
        private readonly HostData _data;
        private Form _hiddenOwner;
        private string _resolution = StaticClass.CheckConfig("HOSTSDK_RESOLUTION", "mixerresolution", "1280,720");
        private string _framerate = StaticClass.CheckConfig("HOSTSDK_FRAMERATE", "mixerframerate", "30");

        /// <summary>HOSTSDK_DATA, else host-data.json in the host's data folder.</summary>
        public static string DefaultDataPath
        {
            get
            {
                return StaticClass.CheckConfig("HOSTSDK_DATA", "datafile",
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BroadcastHost", "host-data.json"));
            }
        }

        public AddinHost(string dataPath)
        {
            _dataPath = dataPath;
            _data = File.Exists(dataPath) ? new JavaScriptSerializer().Deserialize<HostData>(File.ReadAllText(dataPath)) : new HostData();
        }

        public List<StoredChannel> Channels { get { return _data.Channels; } }
        /// <summary>The window that owns the add-ins' dialogs.</summary>
        public Form MainWindow { get; set; }
        /// <summary>The last notice an add-in showed ("title: message").</summary>
        public string LastNotice { get; private set; }
        public event Action<string> NoticeShown;

        /// <summary>The social sign-in token an add-in handed over ("setsocialtoken").</summary>
        public string SocialToken { get; private set; }

        /// <summary>The broadcast running (one at a time), set by the broadcast itself.</summary>
        public Broadcast Broadcast { get; set; }
        /// <summary>False between an add-in's "disable-mainmenu" and its "enable-mainmenu".</summary>
        public bool MainMenuEnabled { get; private set; } = true;
        public event Action MainMenuChanged;

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_dataPath)));
            File.WriteAllText(_dataPath, new JavaScriptSerializer().Serialize(_data));
        }

        #region IAddinHost

        public bool HasLicense()
        {
            return false;
        }

        /// <summary>The example host runs no bandwidth test of its own.</summary>
        public bool UseNewBWTest()
        {
            return false;
        }

        /// <summary>The host's bandwidth test an add-in runs (the stand-in's: no video is sent).</summary>
        public BandwidthTest BandwidthTest { get; } = new BandwidthTest();

        public void StartBWTest(StartStreamArgs args, Action<string> statusCallback)
        {
            BandwidthTest.Start(args, statusCallback);
        }

        public void StopBWTest()
        {
            BandwidthTest.Stop();
        }

        public void GetBWStats(ref long lastSendBandwidthBps, ref long lastSendBytesPerSec, ref long destBandwidthBps, ref long avgSendBytesPerSec)
        {
            BandwidthTest.GetStats(ref lastSendBandwidthBps, ref lastSendBytesPerSec, ref destBandwidthBps, ref avgSendBytesPerSec);
        }

        /// <summary>
        /// The mixer's "resolution" (w,h) and "framerate" (settings HOSTSDK_RESOLUTION and
        /// HOSTSDK_FRAMERATE, else 1280,720 at 30, until an add-in sets them);
        /// "resolution:maxallowed(service)" is the setting HOSTSDK_MAXALLOWED_RESOLUTION ("w,h"),
        /// else none; no social sign-in tokens; "isstreaming" and, for the channel being broadcast,
        /// "broadcaster:streamtime:channel" (100 ns ticks since the start).
        /// </summary>
        public string GetProperty(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "resolution":
                    return _resolution;
                case "framerate":
                    return _framerate;
                case "sociallogintokens":
                    return "";
                case "isstreaming":
                    return (Broadcast != null).ToString();
            }
            if (name.StartsWith("broadcaster:streamtime:", StringComparison.OrdinalIgnoreCase))
                return Broadcast != null && Broadcast.Channel.Name == name.Substring(23) ? (DateTime.UtcNow - Broadcast.Started).Ticks.ToString(CultureInfo.InvariantCulture) : null;
            if (name.StartsWith("resolution:maxallowed(", StringComparison.OrdinalIgnoreCase))
                return StaticClass.CheckConfig<string>("HOSTSDK_MAXALLOWED_RESOLUTION", "maxallowedresolution", null);
            return null;
        }

        /// <summary>
        /// The host's functions: its main window (or a hidden owner) and the window's bounds (the
        /// mixer's area too), no game, no language file for pages, no hot keys; a social token is
        /// kept; "setresolution" ("w,h") and "setframerate" set the mixer's; "showgrowlnotice"
        /// (message, title, icon) shows a notice; "log2" (category, text) goes to the host's log;
        /// "togglepausestream" (channel) pauses or resumes the channel's broadcast and tells
        /// whether it is paused now; "disable-mainmenu" and "enable-mainmenu" switch the main
        /// window's commands. Unknown names give null.
        /// </summary>
        public object CallFunction2(string function, params object[] args)
        {
            switch (function.ToLowerInvariant())
            {
                case "getmainform":
                    return MainWindow ?? _hiddenOwner ?? (_hiddenOwner = new Form { ShowInTaskbar = false });
                case "getmainformrect":
                    return MainWindow != null ? MainWindow.Bounds : Rectangle.Empty;
                case "getmixerrect":
                    return MainWindow != null ? MainWindow.RectangleToScreen(MainWindow.ClientRectangle) : Rectangle.Empty;
                case "getgamexml":
                case "getlanguage":
                    return "";
                case "setsocialtoken":
                    SocialToken = (string)args[0];
                    return null;
                case "setresolution":
                    _resolution = (string)args[0];
                    break;
                case "setframerate":
                    _framerate = Convert.ToString(args[0], CultureInfo.InvariantCulture);
                    break;
                case "showgrowlnotice":
                    LastNotice = args[1] + ": " + args[0];
                    if (NoticeShown != null)
                        NoticeShown(LastNotice);
                    break;
                case "log2":
                    Utils.WriteToDebugView((string)args[1], (string)args[0]);
                    break;
                case "togglepausestream":
                    return Broadcast != null && Broadcast.Channel.Name == (string)args[0] && Broadcast.TogglePause();
                case "disable-mainmenu":
                case "enable-mainmenu":
                    MainMenuEnabled = function.ToLowerInvariant() == "enable-mainmenu";
                    if (MainMenuChanged != null)
                        MainMenuChanged();
                    break;
            }
            return null;
        }

        public WeiScore GetWeiScore()
        {
            return new WeiScore();
        }

        /// <summary>The host program's own folder: language files sit beside it.</summary>
        public string LocalizationPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public string LoadShareServiceData(string key)
        {
            string data;
            return _data.ShareData.TryGetValue(key, out data) ? data : null;
        }

        public void StoreShareServiceData(string key, string data)
        {
            _data.ShareData[key] = data;
            Save();
        }

        #endregion

        #region Add-ins

        /// <summary>Every properties form with a public static ServiceName in the assemblies of a folder.</summary>
        public static List<Type> FindAddins(string folder)
        {
            var addins = new List<Type>();
            foreach (var file in Directory.GetFiles(folder, "*.dll"))
            {
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetTypes();
                }
                catch (Exception ex) when (ex is ReflectionTypeLoadException || ex is BadImageFormatException || ex is FileLoadException)
                {
                    continue;
                }
                addins.AddRange(types.Where(t => typeof(ChannelProps).IsAssignableFrom(t) && !t.IsAbstract
                    && t.GetField("ServiceName", BindingFlags.Public | BindingFlags.Static) != null));
            }
            return addins.OrderBy(MenuName).ToList();
        }

        public static string MenuName(Type addin)
        {
            var field = addin.GetField("MenuName", BindingFlags.Public | BindingFlags.Static) ?? addin.GetField("ServiceName", BindingFlags.Public | BindingFlags.Static);
            return (string)field.GetValue(null);
        }

        public static System.Drawing.Bitmap ServiceIcon(Type addin)
        {
            var field = addin.GetField("ServiceIcon", BindingFlags.Public | BindingFlags.Static);
            return field != null ? field.GetValue(null) as System.Drawing.Bitmap : null;
        }

        /// <summary>An add-in that declares a static SetChannelDisplayName names its saved channels.</summary>
        private static void SetChannelDisplayName(Type addin, Channel channel)
        {
            var method = addin.GetMethod("SetChannelDisplayName", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string), typeof(Channel), typeof(bool) }, null);
            if (method != null)
                method.Invoke(null, new object[] { MenuName(addin), channel, false });
        }

        /// <summary>
        /// Builds a properties form with (ChannelPropsArgs), else (IAddinHost), else (), and gives it
        /// this host and the channel. Null when the add-in cancels in its constructor.
        /// </summary>
        public ChannelProps CreateForm(Type addin, Channel channel)
        {
            ChannelProps form;
            try
            {
                if (addin.GetConstructor(new[] { typeof(ChannelPropsArgs) }) != null)
                    form = (ChannelProps)Activator.CreateInstance(addin, new ChannelPropsArgs { AddinHost = this, Channel = channel, ShowWizardOnLoad = channel == null });
                else if (addin.GetConstructor(new[] { typeof(IAddinHost) }) != null)
                    form = (ChannelProps)Activator.CreateInstance(addin, (IAddinHost)this);
                else
                    form = (ChannelProps)Activator.CreateInstance(addin);
            }
            catch (TargetInvocationException ex) when (ex.InnerException is ChannelPropsCanceledException)
            {
                return null;
            }
            if (form.Host == null)
                form.Host = this;
            if (form.Channel == null && channel != null)
                form.Channel = channel;
            return form;
        }

        /// <summary>
        /// Adds (stored null) or edits a channel in the add-in's properties form. The form works on a
        /// copy; after OK the channel is stored. True when saved.
        /// </summary>
        public bool EditChannel(IWin32Window owner, Type addin, StoredChannel stored)
        {
            using (var form = CreateForm(addin, stored != null ? stored.Channel.Clone() : null))
            {
                if (form == null || form.ShowDialog(owner) != DialogResult.OK)
                    return false;
                if (stored == null)
                    Channels.Add(stored = new StoredChannel { Addin = addin.FullName });
                stored.Channel = form.Channel;
                SetChannelDisplayName(addin, form.Channel);
                Save();
                return true;
            }
        }

        #endregion
    }
}
