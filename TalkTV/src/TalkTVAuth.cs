/*
 * Sign-in with the account's user name and password. Each call signs in again for a token, then
 * lists the account's channels (name -> id) or asks for the chosen channel's ingest (RTMP URL and
 * stream key). A refusal shows or carries the service's own message.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Web;
using System.Windows.Forms;

using BriviRa.Quamelix.AddinFramework;
using XSplit.ControlLibrary;
using Utils = BriviRa.Quamelix.AddinFramework.Utils;

namespace TalkTV
{
    public class TalkTVAuth : OAuth
    {
        #region Declarations
        private readonly TalkTVProps parent;
        #endregion

        #region Constructor
        public TalkTVAuth(TalkTVProps parent)
        {
            this.parent = parent;
        }
        #endregion

        #region Sign-in
        /// <summary>A token for Username and Password; a refusal throws with the service's message.</summary>
        private string Login()
        {
            RLogin login = Api.Login(Username, Password);
            if (!login.success || string.IsNullOrEmpty(login.token))
                throw new ShowMessageException(login.msg);
            return login.token;
        }
        #endregion

        #region Channels and stream
        /// <summary>
        /// The account's channels, name -> id; none without a password. A refusal or a failed call
        /// is shown, and nothing is listed.
        /// </summary>
        public override Dictionary<string, string> GetChannels()
        {
            Dictionary<string, string> channels = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password))
                return channels;

            try
            {
                RChannelList list = Api.GetChannels(Login());
                if (!list.success)
                    throw new ShowMessageException(list.msg);
                foreach (RChannel channel in list.channels)
                    channels[channel.name] = channel.id;
            }
            catch (Exception ex) when (ex is ShowMessageException || ex is WebException || ex is HttpParseException)
            {
                Utils.LogException(ex);
                string text = ex is ShowMessageException ? ex.Message : parent.GetLocalizedText(TalkTVProps.RES_MSG_API_ERROR);
                frmMessageBox.Show(parent, text, parent.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return channels;
        }

        /// <summary>A channel can start when it has its sign-in and a chosen channel.</summary>
        public override bool CheckRtmp()
        {
            return Channel != null && !string.IsNullOrEmpty(Channel.Username) && !string.IsNullOrEmpty(Channel.Password)
                && !string.IsNullOrEmpty(Channel.StreamChannel);
        }

        /// <summary>The ingest of the chosen channel, as the service gives it now.</summary>
        public override bool GetRtmp(out string rtmpUrl, out string streamName)
        {
            RIngest ingest = Api.GetIngest(Login(), Channel.StreamChannel);
            if (!ingest.success)
                throw new ShowMessageException(ingest.msg);
            rtmpUrl = ingest.rtmp_url;
            streamName = ingest.stream_key;
            return !string.IsNullOrEmpty(rtmpUrl) && !string.IsNullOrEmpty(streamName);
        }

        /// <summary>A refusal or a failed call stops the start with a message for the user.</summary>
        public override bool GetRtmp(StartStreamArgs args)
        {
            try
            {
                return base.GetRtmp(args);
            }
            catch (Exception ex) when (ex is ShowMessageException || ex is WebException || ex is HttpParseException)
            {
                Utils.LogException(ex);
                args.Exception = ex as ShowMessageException ?? new ShowMessageException(parent.GetLocalizedText(TalkTVProps.RES_MSG_API_ERROR), ex);
                return false;
            }
        }
        #endregion
    }
}
