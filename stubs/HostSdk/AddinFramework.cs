/*
 * STAND-IN for the host's add-in SDK (see README): the plain types of BriviRa.Quamelix.AddinFramework
 * that the add-ins call. The host's own product is not rebuilt; these members do the plain work the
 * add-ins expect of them and no more.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using System.Xml;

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
        public string Description { get; set; } = "";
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
        /// <summary>Flash buffer time in seconds (Livestream).</summary>
        public string BufferTime { get; set; } = "";
        public string CBR { get; set; } = "";
        public string KeyInt { get; set; } = "";
        public string VCodec { get; set; } = "";
        public string ACodec { get; set; } = "";
        public string ABitRate { get; set; } = "";
        public string AudioFormat { get; set; } = "";
        public string AudioFormat2 { get; set; } = "";
        public string CodecCommands { get; set; } = "";
        public string Quality { get; set; } = "";
        /// <summary>The add-in's own encoder parameter text.</summary>
        public string CodecCommandsCustom { get; set; } = "";
        public string Preset { get; set; } = "";
        public string[] X264Presets { get; set; }
        public string Framerate { get; set; } = "";
        /// <summary>Time per frame in 100 ns units ("333333" for 30 fps).</summary>
        public string Frametime { get; set; } = "";
        /// <summary>The container the host records or sends ("ftl" for an FTL ingest).</summary>
        public string RecordingFileType { get; set; } = "";
        public int VideoWidth { get; set; }
        public int VideoHeight { get; set; }
        /// <summary>True when the stream has its own output size (VideoWidth x VideoHeight), not the mixer's.</summary>
        public bool DontUseDefaultMixerResolution { get; set; }
        public int Delay { get; set; }
        public bool IsPreInstalled { get; set; }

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
            if (X264Presets != null)
                clone.X264Presets = (string[])X264Presets.Clone();
            return clone;
        }

        /// <summary>
        /// The channel as the host's encoder reads it: /channel/configuration/video/@codec is the
        /// video codec followed by its parameters, "&amp;key:value" each (b and bufsize in bit/s).
        /// </summary>
        public string ToXml()
        {
            var doc = new XmlDocument();
            var video = doc.AppendChild(doc.CreateElement("channel")).AppendChild(doc.CreateElement("configuration")).AppendChild(doc.CreateElement("video"));
            Utils.SetAttribute(doc, video, "codec", VCodec + "&b:" + XSplit.ControlLibrary.VideoEncodingConfig.ParseKbit(MaxBitrate) * 1000
                + "&bufsize:" + XSplit.ControlLibrary.VideoEncodingConfig.ParseKbit(BufferSize) * 1000);
            return doc.OuterXml;
        }

        /// <summary>
        /// Copies the encoder, audio, video and RTMP settings; names, login, stream channel and URLs
        /// stay, and only those this channel has none of are taken from other.
        /// </summary>
        public void CopyFrom2(Channel other)
        {
            Username = Keep(Username, other.Username);
            Password = Keep(Password, other.Password);
            StreamName = Keep(StreamName, other.StreamName);
            StreamChannel = Keep(StreamChannel, other.StreamChannel);
            RtmpUrl = Keep(RtmpUrl, other.RtmpUrl);
            PreferredRtmpUrl = Keep(PreferredRtmpUrl, other.PreferredRtmpUrl);
            Name = Keep(Name, other.Name);
            DisplayName = Keep(DisplayName, other.DisplayName);
            Link = Keep(Link, other.Link);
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

        private static string Keep(string mine, string other)
        {
            return string.IsNullOrEmpty(mine) ? other : mine;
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
        public string FlashUserAgent { get; set; }
        public string AutoIngestName { get; set; }
        public string AutoIngestUrl { get; set; }
        /// <summary>The page of the host's ingest popup, when the add-in wants one.</summary>
        public string IngestPopupUrl { get; set; }
        public bool xsplitbwtest { get; set; }
        /// <summary>An unattended start: the add-in shows no dialog.</summary>
        public bool SuppressPrestreamDialog { get; set; }
        /// <summary>The user only copies the stream details; nothing is broadcast.</summary>
        public bool CopyToClipboard { get; set; }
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
            if (name != null)
                Ingests.Remove(name);
        }

        public void IngestsClear()
        {
            Ingests.Clear();
        }

        public void IngestsAdd(string name, string url)
        {
            Ingests[name] = url;
        }

        /// <summary>A member-wise copy with its own Ingests.</summary>
        public StartStreamArgs Clone()
        {
            var clone = (StartStreamArgs)MemberwiseClone();
            clone.Ingests = new Dictionary<string, string>(Ingests);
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
        bool HasLicense();
        /// <summary>A host function by name ("getmainform", ...); null when unknown.</summary>
        object CallFunction2(string function, params object[] args);
        /// <summary>Whether the host runs its newer bandwidth test.</summary>
        bool UseNewBWTest();
        /// <summary>Starts the host's bandwidth test of args.Channel; statusCallback gets the connection's and the stream's status texts.</summary>
        void StartBWTest(StartStreamArgs args, Action<string> statusCallback);
        void StopBWTest();
        /// <summary>The running test's rates; a COMException while it has not connected yet.</summary>
        void GetBWStats(ref long lastSendBandwidthBps, ref long lastSendBytesPerSec, ref long destBandwidthBps, ref long avgSendBytesPerSec);
        /// <summary>A host property ("resolution", "framerate", ...); null when unknown.</summary>
        string GetProperty(string name);
        WeiScore GetWeiScore();
        /// <summary>The folder of the host's language files; never null.</summary>
        string LocalizationPath { get; }
        string LoadShareServiceData(string key);
        void StoreShareServiceData(string key, string data);
    }

    /// <summary>
    /// The host's bandwidth test, its encoder sending to the channel's server; here no video is
    /// sent. About 300 ms after the start a worker reports "NetConnection.Connect.Success" and
    /// "NetStream.Publish.Start", or instead the status the setting HOSTSDK_BWTEST_REJECT names
    /// (e.g. NetStream.Publish.BadName). Once connected, the rates are the setting
    /// HOSTSDK_BWTEST_KBPS (10000 kbit/s).
    /// </summary>
    public class BandwidthTest
    {
        private volatile bool _connected;
        private int _run;

        /// <summary>Started and not stopped.</summary>
        public bool Running { get; private set; }

        public void Start(StartStreamArgs args, Action<string> statusCallback)
        {
            var run = Interlocked.Increment(ref _run);
            var reject = StaticClass.CheckConfig<string>("HOSTSDK_BWTEST_REJECT", "hostsdk_bwtest_reject", null);
            _connected = false;
            Running = true;
            Trace.WriteLine("Bandwidth test started: " + args.Channel.PreferredRtmpUrl.Split('|')[0]);
            new Thread(() =>
            {
                Thread.Sleep(300);
                if (run != _run)
                    return;
                _connected = string.IsNullOrEmpty(reject);
                foreach (var status in _connected ? new[] { "NetConnection.Connect.Success", "NetStream.Publish.Start" } : new[] { reject })
                    statusCallback(status);
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            Interlocked.Increment(ref _run);
            Running = _connected = false;
            Trace.WriteLine("Bandwidth test stopped");
        }

        public void GetStats(ref long lastSendBandwidthBps, ref long lastSendBytesPerSec, ref long destBandwidthBps, ref long avgSendBytesPerSec)
        {
            if (!_connected)
                throw new COMException("The bandwidth test has not connected.");
            lastSendBandwidthBps = destBandwidthBps = StaticClass.CheckConfig("HOSTSDK_BWTEST_KBPS", "hostsdk_bwtest_kbps", 10000) * 1000L;
            lastSendBytesPerSec = avgSendBytesPerSec = lastSendBandwidthBps / 8;
        }
    }

    /// <summary>What the host hands a properties form that takes it in its constructor.</summary>
    public class ChannelPropsArgs
    {
        public IAddinHost AddinHost { get; set; }
        public Channel Channel { get; set; }
        public bool ShowWizardOnLoad { get; set; }

        /// <summary>The host's debug switches ("devDebug", "pvDebug"): 1 when the host's config sets them.</summary>
        public int GetIntegerProperty(string name)
        {
            return StaticClass.CheckConfig("", name, false) ? 1 : 0;
        }
    }

    /// <summary>What the host knows of this computer's speed.</summary>
    public class WeiScore
    {
        /// <summary>Whether this computer keeps up with the frame rate at the size; the stand-in assumes it does.</summary>
        public bool IsFpsCapable(decimal fps, int width, int height)
        {
            return true;
        }
    }

    /// <summary>What the host hands a properties form's bandwidth test result.</summary>
    public class TestBandwidthEventArgs : EventArgs
    {
        public string BestLocationUrl { get; set; }
    }

    /// <summary>Thrown by a properties form's constructor to cancel adding a channel.</summary>
    public class ChannelPropsCanceledException : Exception
    {
        public ChannelPropsCanceledException(string message) : base(message) { }
    }

    #endregion

    #region Service profiles

    public class ServiceProperties
    {
        public Dictionary<string, int> IntegerProperties { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, string> StringProperties { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, DateTime> DateTimeProperties { get; set; } = new Dictionary<string, DateTime>();
        /// <summary>Binary profile data (see ChannelProps.SetProfileData), Base64 so that the list serializes as text.</summary>
        public Dictionary<string, string> DataProperties { get; set; } = new Dictionary<string, string>();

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

        public void SetDateTimeProperty(string name, DateTime value)
        {
            DateTimeProperties[name] = value;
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

        public byte[] GetDataProperty(string name)
        {
            string value;
            return DataProperties.TryGetValue(name, out value) ? Convert.FromBase64String(value) : null;
        }

        /// <summary>Null removes the entry.</summary>
        public void SetDataProperty(string name, byte[] value)
        {
            if (value == null)
                DataProperties.Remove(name);
            else
                DataProperties[name] = Convert.ToBase64String(value);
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
        /// <summary>The main menu of this host has its old layout.</summary>
        public static bool RestructureMainMenuForXbc5003
        {
            get { return false; }
        }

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

        public static bool DevDebug
        {
            get { return CheckConfig("", "devdebug", false); }
        }

        /// <summary>Sign-in through the host's service API instead of the site's own page; off here.</summary>
        public static bool UseFbXsAuthUrl
        {
            get { return false; }
        }

        public static bool FacebookScopeAsHeader
        {
            get { return false; }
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

        /// <summary>The host's version, as the add-ins' user agents give it.</summary>
        public static string CoreAssemblyFileVersion
        {
            get { return "1.0.0.0"; }
        }

        /// <summary>The SDK's version, as the add-ins name it to the servers.</summary>
        public static string AssemblyFileVersion
        {
            get { return "1.0.0.0"; }
        }

        public static void WriteToDebugView(string message)
        {
            Trace.WriteLine(message);
        }

        public static void WriteToDebugView(string message, string category)
        {
            Trace.WriteLine(message, category);
        }

        /// <summary>Uri.EscapeDataString in pieces (it refuses long texts); null gives "".</summary>
        public static string SafeEscapeDataString(string text)
        {
            const int chunk = 32000;
            var result = new System.Text.StringBuilder();
            for (var i = 0; text != null && i < text.Length; i += chunk)
                result.Append(Uri.EscapeDataString(text.Substring(i, Math.Min(chunk, text.Length - i))));
            return result.ToString();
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

        /// <summary>The path of a page the host ships beside its add-ins; never empty.</summary>
        public static string DoResourceFileCheck(string folder, string resourceName, string file)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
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

        /// <summary>The image as PNG.</summary>
        public static byte[] ImageToBytes(Image image)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>The image file the user picks; null when cancelled.</summary>
        public static string BrowseForImageFilename(IWin32Window owner, string title, string filter)
        {
            using (var dialog = new OpenFileDialog { Title = title, Filter = filter })
                return dialog.ShowDialog(owner) == DialogResult.OK ? dialog.FileName : null;
        }

        /// <summary>The response body of a plain request (data, if any, as a form body); throws the WebException.</summary>
        public static string GenerateHttpWebRequestResponse(string url, string data, string method)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            if (data != null)
            {
                request.ContentType = "application/x-www-form-urlencoded";
                var bytes = Encoding.UTF8.GetBytes(data);
                using (var stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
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

        /// <summary>JSON into public fields and properties (names case-insensitive); throws on bad JSON.</summary>
        public static T FromJson<T>(string json)
        {
            return new JavaScriptSerializer().Deserialize<T>(json);
        }

        /// <summary>The encoders take a GOP length in seconds.</summary>
        public static bool IsGopSupported
        {
            get { return true; }
        }

        public static float DpiScaleY
        {
            get { return 1f; }
        }

        /// <summary>
        /// Reads encoder parameters "encoder&amp;key:value&amp;...": a part without ':' names the
        /// encoder, the others split at their last ':' (keys such as "ex:fps" hold one).
        /// </summary>
        public static Dictionary<string, string> ParseEncoderParams(string text, ref string encoder)
        {
            var result = new Dictionary<string, string>();
            foreach (var part in (text ?? "").Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var i = part.LastIndexOf(':');
                if (i < 0)
                    encoder = part;
                else
                    result[part.Substring(0, i)] = part.Substring(i + 1);
            }
            return result;
        }

        /// <summary>The keys in the order the encoders read them: b, bufsize, then the rest by name.</summary>
        public static IEnumerable<string> GetSortedEncoderParamKeys(IDictionary<string, string> parameters, string encoder)
        {
            return parameters.Keys.OrderBy(k => k == "b" ? 0 : k == "bufsize" ? 1 : 2).ThenBy(k => k, StringComparer.Ordinal).ToList();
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

        /// <summary>Logs the link, then opens it; no program to open it is only logged.</summary>
        public static void OpenLinkInBrowser(string url)
        {
            WriteToDebugView("Opening " + url);
            try
            {
                Process.Start(url);
            }
            catch (Exception ex)
            {
                WriteToDebugView("No program opens links here: " + ex.Message);
            }
        }

        public static void LogException(Exception ex)
        {
            Trace.WriteLine(ex.ToString(), "Exception");
        }

        /// <summary>The exception (null allowed) with what was being done.</summary>
        public static void LogException(Exception ex, string message)
        {
            Trace.WriteLine(message + ": " + ex, "Exception");
        }

        public static void LogException(Exception ex, string message, string detail, string advice)
        {
            Trace.WriteLine(string.Join(" ", message, detail, advice).Trim() + ": " + ex, "Exception");
        }

        /// <summary>Managed: the handle of the control's first child (the top of its z-order), else zero.</summary>
        public static IntPtr GetTopWindow(IntPtr hWnd)
        {
            var control = Control.FromHandle(hWnd);
            return control != null && control.Controls.Count > 0 ? control.Controls[0].Handle : IntPtr.Zero;
        }
    }

    /// <summary>The colours of a properties form's sign-up link.</summary>
    public class LinkColors
    {
        public System.Drawing.Color ActiveLinkColor { get; set; }
        public System.Drawing.Color LinkColor { get; set; }
        public System.Drawing.Color DisabledLinkColor { get; set; }
        public System.Drawing.Color VisitedLinkColor { get; set; }
    }

    public static class Xml
    {
        public static string GetXmlValueDef(XmlNode node, string attr, string def)
        {
            return Utils.GetXmlValueDef(node, attr, def);
        }
    }

    /// <summary>Where the user is, as the host learned it; AppDomain data "UserCountryData" when known.</summary>
    public class CountryData
    {
        public string countryCode, continentCode, countryName;
    }

    /// <summary>Shows the wait cursor until disposed.</summary>
    public class WaitCursor : IDisposable
    {
        private readonly Cursor _previous = Cursor.Current;

        public WaitCursor() : this(Cursors.WaitCursor)
        {
        }

        protected WaitCursor(Cursor cursor)
        {
            Cursor.Current = cursor;
        }

        public void Dispose()
        {
            Cursor.Current = _previous;
        }
    }

    /// <summary>Shows the working-in-background cursor until disposed.</summary>
    public class WaitCursorBackground : WaitCursor
    {
        public WaitCursorBackground() : base(Cursors.AppStarting)
        {
        }
    }

    /// <summary>A channel's hot key as the host keeps it.</summary>
    public class HotKey
    {
        public Keys Keys { get; set; }

        public string ToDisplayString()
        {
            return new KeysConverter().ConvertToString(Keys);
        }
    }

    /// <summary>The host's social sign-in of a user.</summary>
    public class SocialInfo
    {
        public string id;
    }

    /// <summary>Window messages: nothing to send to under Mono, so every call answers zero.</summary>
    public static class WinApi
    {
        public static IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            return IntPtr.Zero;
        }
    }

    #endregion

    #region Authentication bases

    /// <summary>Asked on a certificate error; usesFailoverAuth = retry through the service API.</summary>
    public delegate bool VerifyCertErrorHandler(string url, HttpWebRequest request, out bool usesFailoverAuth);
    public delegate void ShowCertErrorHandler(string message, string title, string icon);

    public class OAuthBase
    {
        public enum Method { GET, POST, PUT, DELETE }

        protected OAuthBase()
        {
        }

        /// <summary>Raised on certificate errors; never for the local HTTP servers the stand-ins talk to.</summary>
        public static event VerifyCertErrorHandler VerifyCertErrorHandler2;
        public static event ShowCertErrorHandler ShowCertErrorHandler2;

        /// <summary>The host's service API (setting SERVICEAPIURL).</summary>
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

        /// <summary>Hex SHA-256 of "service:data".</summary>
        public static string GenerateServiceAPIHash(string service, string data)
        {
            using (var sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(service + ":" + data))).Replace("-", "").ToLowerInvariant();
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
        /// <summary>The image as PNG, in Base64.</summary>
        public static string ToBase64String(Image image)
        {
            return Convert.ToBase64String(Utils.ImageToBytes(image));
        }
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

        /// <summary>The loading animation.</summary>
        public static System.Drawing.Bitmap download
        {
            get { return (System.Drawing.Bitmap)Images.GetObject("download"); }
        }

        /// <summary>The skin of the host's command buttons.</summary>
        public static System.Drawing.Bitmap command_button
        {
            get { return (System.Drawing.Bitmap)Images.GetObject("command_button"); }
        }
    }
}
