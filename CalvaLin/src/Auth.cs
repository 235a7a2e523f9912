/*
 * The channel entered by hand: user name, password and stream name come from the form, and the
 * stream name is the only channel. The publish URL comes from the form's authentication movie,
 * which signs in at the channel's push URL; the stream name is the channel's own.
 */
using BriviRa.Quamelix.AddinFramework;

namespace CalvaLin
{
    public class Auth : OAuth
    {
        #region Declarations
        private readonly CalvaLinProps parent;
        #endregion

        #region Constructor
        public Auth(CalvaLinProps parent)
        {
            this.parent = parent;
        }
        #endregion

        #region Rtmp
        /// <summary>
        /// True when the channel has its extra properties, which hold the push URL, and a stream
        /// name. The movie is asked only when the stream starts.
        /// </summary>
        public override bool CheckRtmp()
        {
            return !string.IsNullOrEmpty(Channel.ExtraPropsXml) && !string.IsNullOrEmpty(Channel.StreamName);
        }

        public override bool GetRtmp(out string rtmpUrl, out string streamName)
        {
            return parent.GetRtmpFromFlash(out rtmpUrl, out streamName);
        }
        #endregion
    }
}
