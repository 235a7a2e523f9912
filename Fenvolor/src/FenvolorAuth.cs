/*
 * Sign-in with the account's user name and password. Signing in gets a token and the qualities the
 * account may stream in; the token lists the account's channels and gets a channel's ingest (RTMP
 * URL and stream key) when a broadcast starts. The form shows why a sign-in failed; a start hands
 * the reason to the host.
 */
using System.Collections.Generic;
using BriviRa.Quamelix.AddinFramework;
using BriviRa.StreamingSdk;
using Fenvolor.ApiBase;

namespace Fenvolor
{
    public class FenvolorAuth : StreamAuth
    {
        #region Declarations
        private readonly FenvolorProps parent;
        private string token;
        /// <summary>Why the last sign-in or call failed; null when it succeeded.</summary>
        private StringKey errorKey;
        #endregion

        #region Constructor
        public FenvolorAuth(FenvolorProps parent)
        {
            this.parent = parent;
        }
        #endregion

        #region Properties
        /// <summary>The qualities the last sign-in allows; null or empty allows all.</summary>
        public IList<string> AllowedQualities { get; private set; }
        #endregion

        #region Authentication
        /// <summary>
        /// Signs in with Username and Password. False, with errorKey set, when either is empty or
        /// the site refuses them.
        /// </summary>
        private bool Login()
        {
            token = null;
            AllowedQualities = null;
            errorKey = string.IsNullOrEmpty(Username) ? StringKey.msgUsernameEmpty
                : string.IsNullOrEmpty(Password) ? StringKey.msgPasswordEmpty : null;
            if (errorKey != null)
                return false;

            var response = Api.Login(Username, Password);
            errorKey = GetErrorKey(response);
            if (errorKey != null)
                return false;
            token = response.token;
            AllowedQualities = response.qualities;
            return true;
        }

        /// <summary>The site's own error kinds of a refused sign-in, else StringKey.GetErrorKey.</summary>
        private static StringKey GetErrorKey(Response response)
        {
            switch (response != null ? response.error : null)
            {
                case "wrong_password":
                    return StringKey.msgInvalidPasswordError;
                case "unregistered":
                    return StringKey.msgUnregisteredError;
                default:
                    return StringKey.GetErrorKey(response);
            }
        }
        #endregion

        #region Stream
        /// <summary>
        /// The account's channels, name -> id. Before anything is typed in the list stays empty;
        /// otherwise a failed sign-in is shown and the list is empty.
        /// </summary>
        public override Dictionary<string, string> GetChannels()
        {
            var channels = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(Username) && string.IsNullOrEmpty(Password))
                return channels;

            ChannelsResponse response = null;
            if (Login())
            {
                response = Api.GetChannels(token);
                errorKey = StringKey.GetErrorKey(response);
            }
            if (errorKey != null)
            {
                parent.ShowError(errorKey);
                return channels;
            }
            foreach (var channel in response.channels)
                channels[channel.name] = channel.id;
            return channels;
        }

        /// <summary>A channel can start when it has a user name, a password and a chosen channel.</summary>
        public override bool CheckRtmp()
        {
            return !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(StreamChannel);
        }

        /// <summary>Signs in and gets the ingest of the chosen channel.</summary>
        public override bool GetRtmp(out string rtmpUrl, out string streamName)
        {
            rtmpUrl = streamName = null;
            if (!Login())
                return false;
            var response = Api.GetIngest(token, StreamChannel);
            errorKey = StringKey.GetErrorKey(response);
            if (errorKey != null)
                return false;
            rtmpUrl = response.rtmp_url;
            streamName = response.stream_key;
            return !string.IsNullOrEmpty(rtmpUrl) && !string.IsNullOrEmpty(streamName);
        }

        /// <summary>As the base, with the reason of a failed sign-in or call for the host to show.</summary>
        public override bool GetRtmp(StartStreamArgs args)
        {
            errorKey = null;
            if (base.GetRtmp(args))
                return true;
            if (errorKey != null)
                args.Exception = new ShowMessageException(parent.GetLocalizedText(errorKey));
            return false;
        }
        #endregion
    }
}
