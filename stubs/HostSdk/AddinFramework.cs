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
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Web.Script.Serialization;
using System.Windows.Forms;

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
        /// <summary>The x264 preset files; null when none.</summary>
        public string[] X264Presets { get; set; }
        public int VideoWidth { get; set; }
        public int VideoHeight { get; set; }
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
        public string AutoIngestName { get; set; }
        public string AutoIngestUrl { get; set; }
        public bool xsplitbwtest { get; set; }
        public bool Cancel { get; set; }
        public Exception Exception { get; set; }
        public Dictionary<string, string> Ingests { get; set; } = new Dictionary<string, string>();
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
        /// <summary>A host function by name (case-insensitive): "getmainform" gives the main window, never null. Unknown: null.</summary>
        object CallFunction2(string function, params object[] args);
        bool HasLicense();
        /// <summary>A host property ("resolution", "framerate", ...); null when unknown.</summary>
        string GetProperty(string name);
        string LoadShareServiceData(string key);
        void StoreShareServiceData(string key, string data);
    }

    /// <summary>What the host hands a properties form that takes it in its constructor.</summary>
    public class ChannelPropsArgs
    {
        public IAddinHost AddinHost { get; set; }
        public Channel Channel { get; set; }
        public bool ShowWizardOnLoad { get; set; }
        public Dictionary<string, int> IntegerProperties { get; set; } = new Dictionary<string, int>();

        /// <summary>A host switch ("devDebug", "pvDebug"); 0 when absent.</summary>
        public int GetIntegerProperty(string name)
        {
            int value;
            return IntegerProperties.TryGetValue(name, out value) ? value : 0;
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
        public Dictionary<string, string> StringProperties { get; set; } = new Dictionary<string, string>();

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

        /// <summary>Binary values, kept as Base64 text.</summary>
        public Dictionary<string, string> DataProperties { get; set; } = new Dictionary<string, string>();

        public byte[] GetDataProperty(string name)
        {
            string value;
            return DataProperties.TryGetValue(name, out value) ? Convert.FromBase64String(value) : null;
        }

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

        public static void LogException(Exception ex)
        {
            Trace.WriteLine(ex.ToString(), "Exception");
        }
    }

    /// <summary>The colors of a link label.</summary>
    public class LinkColors
    {
        public System.Drawing.Color ActiveLinkColor { get; set; }
        public System.Drawing.Color LinkColor { get; set; }
        public System.Drawing.Color DisabledLinkColor { get; set; }
        public System.Drawing.Color VisitedLinkColor { get; set; }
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

    #endregion

    #region Authentication bases

    public class OAuthBase
    {
        protected OAuthBase()
        {
        }
    }

    /// <summary>Base of the add-ins' own sign-in classes; the form's _oAuth holds one.</summary>
    public class OAuth : BriviRa.StreamingSdk.StreamAuth
    {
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
