/*
 * STAND-IN for the host's social properties form (see README): a properties form whose channel can
 * be announced. The host shows the form's announce panel in a window whose button (AnnounceText,
 * GetSocialButtonImage32x32) calls UpdateChannel.
 */
using System.Drawing;
using System.Windows.Forms;
using BriviRa.StreamingSdk;

namespace BriviRa.Quamelix.AddinFramework
{
    public class SocialChannel1 : ChannelPropsForm1
    {
        public virtual string AnnounceText
        {
            get { return GetLocalizedText("btnUpdateChannel", "Update Channel"); }
        }

        public virtual Bitmap GetSocialButtonImage32x32()
        {
            return null;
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
            return CreateSocialConfigurationGUI(Channel);
        }

        /// <summary>The intro is skipped when the account's first profile holds dontShowAgain = 1.</summary>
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
            return new Panel { Size = new Size(300, 100) };
        }

        /// <summary>Posts the announcement; true when it was posted.</summary>
        public virtual bool UpdateChannel()
        {
            return false;
        }

        protected virtual bool IsShowingChannelIntro
        {
            get { return false; }
        }
    }
}
