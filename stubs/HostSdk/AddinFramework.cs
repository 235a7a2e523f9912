/*
 * STAND-IN for the host's add-in SDK (see README): the plain types of BriviRa.Quamelix.AddinFramework
 * that the add-ins call. The host's own product is not rebuilt; these members do the plain work the
 * add-ins expect of them and no more.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using System.Xml;

// The add-ins that override the base form's internal members.
[assembly: InternalsVisibleTo("Twitch")]

namespace BriviRa.Quamelix.AddinFramework
{
    #region Channel

    /// <summary>
    /// One channel as the host stores it. String members are never null on a new channel.
    /// </summary>
    public class Channel
    {
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";
        public string StreamName { get; set; } = "";
        public string StreamChannel { get; set; } = "";
        public string RtmpUrl { get; set; } = "";
        public string PreferredRtmpUrl { get; set; } = "";
        public string Name { get; set; } = "";
        public string DisplayName { get; set; } = "";
        public string Link { get; set; } = "";
        public string ServiceName { get; set; } = "";
        /// <summary>The add-in's own settings as XML text, e.g. &lt;extra&gt;&lt;params .../&gt;&lt;/extra&gt;.</summary>
        public string ExtraPropsXml { get; set; } = "";
        public string MaxBitrate { get; set; } = "";
        public string BufferSize { get; set; } = "";
        public string CBR { get; set; } = "";
        public string KeyInt { get; set; } = "";
        public string VCodec { get; set; } = "";
        public string ACodec { get; set; } = "";
        public string ABitRate { get; set; } = "";
        public string AudioFormat { get; set; } = "";
        public string AudioFormat2 { get; set; } = "";
        public string CodecCommands { get; set; } = "";
        public string Quality { get; set; } = "";
        public string Preset { get; set; } = "";
        /// <summary>The x264 presets the encoder runs with; null: none.</summary>
        public string[] X264Presets { get; set; }
        public int VideoWidth { get; set; }
        public int VideoHeight { get; set; }
        public int Delay { get; set; }
        public bool IsPreInstalled { get; set; }
        /// <summary>The channel asks for its own resolution instead of the mixer's.</summary>
        public bool DontUseDefaultMixerResolution { get; set; }

        /// <summary>RTMP key/value settings; kept public so the host can store them.</summary>
        public Dictionary<string, string> RtmpConfig { get; set; } = new Dictionary<string, string>();

        public string GetRtmpConfig(string key)
        {
            string value;
            return RtmpConfig.TryGetValue(key, out value) ? value : null;
        }

        public void SetRtmpConfig(string key, string value)
        {
            if (value == null)
                RtmpConfig.Remove(key);
            else
                RtmpConfig[key] = value;
        }

        public Channel Clone()
        {
            var clone = (Channel)MemberwiseClone();
            clone.RtmpConfig = new Dictionary<string, string>(RtmpConfig);
            clone.X264Presets = X264Presets == null ? null : (string[])X264Presets.Clone();
            return clone;
        }

        /// <summary>
        /// Copies the encoder, audio, video and RTMP settings; names, login, stream channel and URLs stay.
        /// </summary>
        public void CopyFrom2(Channel other)
        {
            MaxBitrate = other.MaxBitrate;
            BufferSize = other.BufferSize;
            CBR = other.CBR;
            KeyInt = other.KeyInt;
            VCodec = other.VCodec;
            ACodec = other.ACodec;
            ABitRate = other.ABitRate;
            AudioFormat = other.AudioFormat;
            AudioFormat2 = other.AudioFormat2;
            VideoWidth = other.VideoWidth;
            VideoHeight = other.VideoHeight;
            CodecCommands = other.CodecCommands;
            Quality = other.Quality;
            Preset = other.Preset;
            X264Presets = other.X264Presets == null ? null : (string[])other.X264Presets.Clone();
            Delay = other.Delay;
            RtmpConfig = new Dictionary<string, string>(other.RtmpConfig);
        }
    }

    #endregion

    #region Stream start

    public class StartStreamArgs
    {
        public Channel Channel { get; set; }
        public string RtmpUrl { get; set; }
        public string StreamName { get; set; }
        public string ShareLink { get; set; }
        public string AutoIngestName { get; set; }
        public string AutoIngestUrl { get; set; }
        /// <summary>The page of the host's ingest popup, when the add-in wants one.</summary>
        public string IngestPopupUrl { get; set; }
        public bool xsplitbwtest { get; set; }
        /// <summary>An unattended start: no dialogs.</summary>
        public bool SuppressPrestreamDialog { get; set; }
        public bool Cancel { get; set; }
        public Exception Exception { get; set; }
        public Dictionary<string, string> Ingests { get; set; } = new Dictionary<string, string>();
        /// <summary>The location test so far: one row per ingest tried, its name first, then its time.</summary>
        public string[][] PingTable { get; set; }
        public DisplayStore PingData { get; set; }
        /// <summary>How long the location test may take and how long it has run, in ms.</summary>
        public int AutoIngestTime { get; set; }
        public int AutoIngestElapsedTime { get; set; }

        public void IngestsRemove(string name)
        {
            if (Ingests != null && name != null)
                Ingests.Remove(name);
        }

        /// <summary>A copy with its own ingest list.</summary>
        public StartStreamArgs Clone()
        {
            var clone = (StartStreamArgs)MemberwiseClone();
            clone.Ingests = Ingests == null ? null : new Dictionary<string, string>(Ingests);
            return clone;
        }
    }

    /// <summary>The times each ingest answered in the location test, row by row.</summary>
    public class DisplayStore
    {
        private readonly Dictionary<int, List<long>> _results = new Dictionary<int, List<long>>();

        public void Add(int row, long milliseconds)
        {
            if (!_results.ContainsKey(row))
                _results[row] = new List<long>();
            _results[row].Add(milliseconds);
        }

        /// <summary>"12 ms, 15 ms" for the row; "" when it has none.</summary>
        public string ResultsToLogString(int row)
        {
            List<long> results;
            return _results.TryGetValue(row, out results) ? string.Join(", ", results.Select(r => r + " ms")) : "";
        }
    }

    /// <summary>Marks a stream monitor an add-in hands to the host.</summary>
    public interface IStreamStat
    {
    }

    /// <summary>A failure whose message the host shows as it is.</summary>
    public class ShowMessageException : Exception
    {
        public ShowMessageException(string message) : base(message) { }
        public ShowMessageException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>A failure the add-in has already reported; the host shows nothing more.</summary>
    public class HandledException : Exception
    {
        public HandledException(string message) : base(message) { }
    }

    #endregion

    #region Host

    public interface IAddinHost
    {
        /// <summary>
        /// One of the host's functions by name ("getmainform", "setresolution", "log2", ...); null
        /// for an unknown one.
        /// </summary>
        object CallFunction2(string function, params object[] args);
        bool HasLicense();
        /// <summary>A host property ("resolution", "framerate", ...); null when unknown.</summary>
        string GetProperty(string name);
        /// <summary>The folder of the host's language files; never null.</summary>
        string LocalizationPath { get; }
        string LoadShareServiceData(string key);
        void StoreShareServiceData(string key, string data);
    }

    /// <summary>What the host hands a properties form that takes it in its constructor.</summary>
    public class ChannelPropsArgs
    {
        public IAddinHost AddinHost { get; set; }
        public Channel Channel { get; set; }
        public bool ShowWizardOnLoad { get; set; }

        /// <summary>The host's debug switches ("devDebug", "pvDebug"): 1 when set in its settings.</summary>
        public int GetIntegerProperty(string name)
        {
            return StaticClass.CheckConfig("", name, false) ? 1 : 0;
        }
    }

    /// <summary>Thrown by a properties form's constructor to cancel adding a channel.</summary>
    public class ChannelPropsCanceledException : Exception
    {
        public ChannelPropsCanceledException(string message) : base(message) { }
    }

    #endregion

    #region Social channel form

    /// <summary>
    /// A properties form that also offers the host's announce button: the host shows the panel of
    /// CreateSocialConfigurationGUI(channel) and posts with UpdateChannel().
    /// </summary>
    public class SocialChannel1 : BriviRa.StreamingSdk.ChannelPropsForm1
    {
        public virtual System.Drawing.Bitmap GetSocialButtonImage32x32()
        {
            return null;
        }

        /// <summary>The text of the host's post button.</summary>
        public virtual string AnnounceText
        {
            get { return GetLocalizedText("btnUpdateChannel", "Update Channel"); }
        }

        public virtual string ChannelLink { get; set; }
        public virtual string Description { get; set; }

        /// <summary>The channel name of a user; null: not known.</summary>
        public virtual string GetChannel(string userName)
        {
            return null;
        }

        /// <summary>A panel of the host's own: the add-in names no channel.</summary>
        public virtual Control CreateSocialConfigurationGUI()
        {
            return new Panel();
        }

        public virtual Control CreateSocialConfigurationGUI(Channel channel)
        {
            return CreateSocialConfigurationGUI(channel, DontShowIntroAgain(channel.Username), channel.Username);
        }

        /// <summary>True when the account's first profile holds dontShowAgain = 1.</summary>
        public bool DontShowIntroAgain(string userName)
        {
            var profiles = ServicePropertiesList.Deserialize(Host.LoadShareServiceData(ServiceId + userName));
            return profiles.Count > 0 && profiles[0].GetIntegerProperty("dontShowAgain") == 1;
        }

        public virtual Control CreateSocialConfigurationGUI(Channel channel, bool skipIntro, string userName)
        {
            return new Panel();
        }

        public virtual bool UpdateChannel()
        {
            return false;
        }

        /// <summary>While true the add-in refuses to post.</summary>
        protected virtual bool IsShowingChannelIntro
        {
            get { return false; }
        }
    }

    #endregion

    #region Service profiles

    public class ServiceProperties
    {
        public Dictionary<string, int> IntegerProperties { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, string> StringProperties { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, byte[]> DataProperties { get; set; } = new Dictionary<string, byte[]>();

        /// <summary>0 when absent.</summary>
        public int GetIntegerProperty(string name)
        {
            int value;
            return IntegerProperties.TryGetValue(name, out value) ? value : 0;
        }

        public void SetIntegerProperty(string name, int value)
        {
            IntegerProperties[name] = value;
        }

        public string GetStringProperty(string name)
        {
            string value;
            return StringProperties.TryGetValue(name, out value) ? value : null;
        }

        public void SetStringProperty(string name, string value)
        {
            if (value == null)
                StringProperties.Remove(name);
            else
                StringProperties[name] = value;
        }

        /// <summary>Null when absent.</summary>
        public byte[] GetDataProperty(string name)
        {
            byte[] value;
            return DataProperties.TryGetValue(name, out value) ? value : null;
        }

        public void SetDataProperty(string name, byte[] value)
        {
            if (value == null)
                DataProperties.Remove(name);
            else
                DataProperties[name] = value;
        }
    }

    public class ServicePropertiesList : List<ServiceProperties>
    {
        public string Id { get; set; }

        /// <summary>Never null: an empty list for null, empty or unreadable text.</summary>
        public static ServicePropertiesList Deserialize(string text)
        {
            var list = new ServicePropertiesList();
            try
            {
                var items = new JavaScriptSerializer().Deserialize<List<ServiceProperties>>(text ?? "");
                if (items != null)
                    list.AddRange(items.Where(i => i != null));
            }
            catch (ArgumentException)
            {
            }
            catch (InvalidOperationException)
            {
            }
            return list;
        }

        public string Serialize()
        {
            return new JavaScriptSerializer().Serialize(this.ToList());
        }
    }

    #endregion

    #region Settings and helpers

    public static class StaticClass
    {
        /// <summary>The host's config file: HOSTSDK_CONFIG, else host.config in the host's data folder.</summary>
        private static string ConfigPath
        {
            get
            {
                return Environment.GetEnvironmentVariable("HOSTSDK_CONFIG")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BroadcastHost", "host.config");
            }
        }

        /// <summary>
        /// A setting: the environment variable envName, else the line configName=value of the host's
        /// config file (name matched case-insensitively), else defaultValue. A value that does not
        /// convert to T falls through to the next source.
        /// </summary>
        public static T CheckConfig<T>(string envName, string configName, T defaultValue)
        {
            T value;
            if (!string.IsNullOrEmpty(envName) && TryConvert(Environment.GetEnvironmentVariable(envName), out value))
                return value;

            if (!string.IsNullOrEmpty(configName) && File.Exists(ConfigPath))
            {
                foreach (var line in File.ReadAllLines(ConfigPath))
                {
                    var i = line.IndexOf('=');
                    if (i > 0 && string.Equals(line.Substring(0, i).Trim(), configName, StringComparison.OrdinalIgnoreCase)
                        && TryConvert(line.Substring(i + 1).Trim(), out value))
                        return value;
                }
            }
            return defaultValue;
        }

        /// <summary>The same lookup; flag marks the host's debug switches.</summary>
        public static T CheckConfig<T>(string envName, string configName, T defaultValue, bool flag)
        {
            return CheckConfig(envName, configName, defaultValue);
        }

        private static bool TryConvert<T>(string text, out T value)
        {
            value = default(T);
            if (text == null)
                return false;
            try
            {
                if (typeof(T) == typeof(bool))
                {
                    var t = text.Trim().ToLowerInvariant();
                    if (t != "true" && t != "false" && t != "1" && t != "0" && t != "yes" && t != "no")
                        return false;
                    value = (T)(object)(t == "true" || t == "1" || t == "yes");
                    return true;
                }
                value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
        }
    }

    public static class Utils
    {
        /// <summary>The first IPv4 address of this machine that is not loopback, else 127.0.0.1.</summary>
        public static string CurrentIP
        {
            get
            {
                var address = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                    .Select(a => a.Address)
                    .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                return address != null ? address.ToString() : "127.0.0.1";
            }
        }

        /// <summary>Appends each item ("k=v" or a bare value) with '?' or '&amp;'.</summary>
        public static string AddQueryStrings(string url, bool a, bool b, params string[] query)
        {
            foreach (var item in query)
                url += (url.Contains("?") ? "&" : "?") + item;
            return url;
        }

        public static void WriteToDebugView(string message)
        {
            Trace.WriteLine(message);
        }

        public static void WriteToDebugView(string message, string category)
        {
            Trace.WriteLine(message, category);
        }

        public static float DpiScaleY
        {
            get { return 1f; }
        }

        public static T FromJson<T>(string json)
        {
            return new JavaScriptSerializer().Deserialize<T>(json);
        }

        public static string ToJson<T>(T value)
        {
            return new JavaScriptSerializer().Serialize(value);
        }

        /// <summary>"a=1&amp;b=2" with '&amp;' and '=' -> { a: 1, b: 2 }; a later key wins.</summary>
        public static Dictionary<string, string> ToDictionary(string text, char pairSeparator, char keyValueSeparator)
        {
            var dictionary = new Dictionary<string, string>();
            foreach (var pair in text.Split(new[] { pairSeparator }, StringSplitOptions.RemoveEmptyEntries))
            {
                var i = pair.IndexOf(keyValueSeparator);
                dictionary[i < 0 ? pair : pair.Substring(0, i)] = i < 0 ? "" : pair.Substring(i + 1);
            }
            return dictionary;
        }

        /// <summary>
        /// Sends a request and gives the body of the answer; never throws. The data goes as a form
        /// body (unless contentType says otherwise) when there is any; accept and the headers go
        /// as given. An HTTP error gives the error's body and sets ex; no answer gives null and
        /// sets ex.
        /// </summary>
        public static string GenerateHttpWebRequestResponse(string url, string data, string method, string contentType, string accept, Dictionary<string, string> headers, ref Exception ex, bool ipv4Only)
        {
            WebHeaderCollection responseHeaders = null;
            WebResponse response = null;
            return GenerateHttpWebRequestResponse(url, data, method, accept, contentType, null, headers, ref responseHeaders, ref response, ref ex, ipv4Only);
        }

        /// <summary>The same, giving the answer and its headers too.</summary>
        public static string GenerateHttpWebRequestResponse(string url, string data, string method, string accept, string contentType, string extra, Dictionary<string, string> headers, ref WebHeaderCollection responseHeaders, ref WebResponse response, ref Exception ex, bool ipv4Only)
        {
            try
            {
                var request = (HttpWebRequest)System.Net.WebRequest.Create(url);
                request.Method = method;
                if (accept != null)
                    request.Accept = accept;
                if (headers != null)
                    foreach (var header in headers)
                        request.Headers[header.Key] = header.Value;
                if (!string.IsNullOrEmpty(data))
                {
                    var body = Encoding.UTF8.GetBytes(data);
                    request.ContentType = contentType ?? "application/x-www-form-urlencoded";
                    using (var stream = request.GetRequestStream())
                        stream.Write(body, 0, body.Length);
                }
                try
                {
                    response = request.GetResponse();
                }
                catch (WebException httpError) when (httpError.Response != null)
                {
                    ex = httpError;
                    response = httpError.Response;
                }
                responseHeaders = response.Headers;
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
            catch (Exception error) when (error is WebException || error is IOException || error is UriFormatException || error is NotSupportedException)
            {
                ex = error;
                return null;
            }
        }

        /// <summary>Guarded: a link that cannot be opened is only logged.</summary>
        public static void OpenLinkInBrowser(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        /// <summary>The path of a page the host ships beside its add-ins; never empty.</summary>
        public static string DoResourceFileCheck(string folder, string resourceName, string file)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
        }

        /// <summary>The attribute's value; def when the node or the attribute is missing.</summary>
        public static string GetXmlValueDef(XmlNode node, string attr, string def)
        {
            var attribute = node != null && node.Attributes != null ? node.Attributes[attr] : null;
            return attribute != null ? attribute.Value : def;
        }

        /// <summary>Sets the attribute; a null value removes it.</summary>
        public static void SetAttribute(XmlDocument doc, XmlNode node, string name, string value)
        {
            if (value == null)
            {
                node.Attributes.RemoveNamedItem(name);
                return;
            }
            var attribute = node.Attributes[name] ?? node.Attributes.Append(doc.CreateAttribute(name));
            attribute.Value = value;
        }

        public static void LogException(Exception ex)
        {
            Trace.WriteLine(ex.ToString(), "Exception");
        }

        public static void LogException(Exception ex, string message)
        {
            Trace.WriteLine(message + ": " + ex, "Exception");
        }

        /// <summary>Logs the failure and shows the message, with the help text under it.</summary>
        public static void ShowException(Exception ex, string message, string title, string help)
        {
            LogException(ex, message);
            XSplit.ControlLibrary.frmMessageBox.Show(null, string.IsNullOrEmpty(help) ? message : message + Environment.NewLine + Environment.NewLine + help, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>The host's help page for a failure: none here.</summary>
        public static string GetBlogUrlForException(Exception ex)
        {
            return "";
        }

        /// <summary>Managed: the handle of the control's first child (the top of its z-order), else zero.</summary>
        public static IntPtr GetTopWindow(IntPtr hWnd)
        {
            var control = Control.FromHandle(hWnd);
            return control != null && control.Controls.Count > 0 ? control.Controls[0].Handle : IntPtr.Zero;
        }
    }

    /// <summary>Shows the wait cursor until disposed.</summary>
    public class WaitCursor : IDisposable
    {
        private readonly Cursor _previous = Cursor.Current;

        public WaitCursor()
        {
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = _previous;
        }
    }

    /// <summary>Where the user is, as the host found out; it may be unset (AppDomain data "UserCountryData").</summary>
    public class CountryData
    {
        public string countryCode, continentCode, countryName;
    }

    public class LinkColors
    {
        public System.Drawing.Color ActiveLinkColor { get; set; }
        public System.Drawing.Color LinkColor { get; set; }
        public System.Drawing.Color DisabledLinkColor { get; set; }
        public System.Drawing.Color VisitedLinkColor { get; set; }
    }

    #endregion

    #region Authentication bases

    public delegate bool VerifyCertErrorHandler(string url, HttpWebRequest request, out bool usesFailoverAuth);
    public delegate void ShowCertErrorHandler(string message, string title, string icon);

    public class OAuthBase
    {
        public enum Method { GET, POST, PUT, DELETE }

        /// <summary>Raised on certificate errors; the local stand-in speaks plain HTTP, so never here.</summary>
        public static event VerifyCertErrorHandler VerifyCertErrorHandler2;
        public static event ShowCertErrorHandler ShowCertErrorHandler2;

        protected OAuthBase()
        {
        }

        /// <summary>The host's service API, which passes sign-in requests on for the add-ins.</summary>
        public static string GetServiceAPIAuthUri()
        {
            return StaticClass.CheckConfig("SERVICEAPIURL", "serviceapiurl", "https://serviceapi.example/");
        }

        public static string GenerateServiceAPIUri(string service, string requestJson)
        {
            return GetServiceAPIAuthUri() + "serviceapi/" + service;
        }

        /// <summary>A request for the service API to pass on, as JSON: {url, headers, method, form}.</summary>
        public static string CreateJSONServiceAPIProxyParams(string url, Dictionary<string, string> headers, string method, Dictionary<string, string> form)
        {
            return Utils.ToJson(new { url, headers, method, form });
        }
    }

    /// <summary>Base of the add-ins' own sign-in classes; the form's _oAuth holds one.</summary>
    public class OAuth : BriviRa.StreamingSdk.StreamAuth
    {
        /// <summary>The UI thread's context, caught when the add-in builds its sign-in object there.</summary>
        public SynchronizationContext Context = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
        /// <summary>In ms.</summary>
        public int RequestTimeout = 10000;

        /// <summary>Username and Password under the names the add-ins write them by.</summary>
        protected string username
        {
            get { return Username; }
            set { Username = value; }
        }

        protected string password
        {
            get { return Password; }
            set { Password = value; }
        }

        public virtual string HomeDomain
        {
            get { return null; }
        }

        /// <summary>
        /// The attribute attr of the node at xpath in the add-in's config file (its assembly's path
        /// with .config.xml), else def.
        /// </summary>
        public string GetConfig(string xpath, string attr, string def)
        {
            return Utils.GetXmlValueDef(GetXmlConfig().SelectSingleNode(xpath), attr, def);
        }

        /// <summary>The add-in's config file; an empty document when there is none.</summary>
        public XmlDocument GetXmlConfig()
        {
            var file = Path.ChangeExtension(GetType().Assembly.Location, ".config.xml");
            var doc = new XmlDocument();
            if (File.Exists(file))
                doc.Load(file);
            return doc;
        }

        /// <summary>A plain request with a form body; gives the answer's body, throws what failed.</summary>
        public string WebRequest(OAuthBase.Method method, string url, string data)
        {
            Exception ex = null;
            var body = Utils.GenerateHttpWebRequestResponse(url, data, method.ToString(), null, null, null, ref ex, false);
            if (ex != null)
                throw ex;
            return body;
        }
    }

    #endregion
}

namespace BriviRa.Quamelix.AddinFramework.Classes
{
    /// <summary>The host's Base64 helpers; imported by the add-ins.</summary>
    public static class Base64
    {
    }
}

namespace BriviRa.Quamelix.AddinFramework.Properties
{
    /// <summary>The host's images the add-ins use: blank placeholders.</summary>
    public static class Resources
    {
        private static readonly System.Resources.ResourceManager Images = new System.Resources.ResourceManager("HostSdk.Resources", typeof(Resources).Assembly);

        /// <summary>The background of the host's buttons.</summary>
        public static System.Drawing.Bitmap button_bg
        {
            get { return (System.Drawing.Bitmap)Images.GetObject("button_bg"); }
        }
    }
}
