/*
 * Endpoints of the site's API for channels, tokens, publish URLs and live channel info, built on
 * the API address setting (QUABETOAPIURL, default https://quabeto.ru/api/).
 */
using BriviRa.Quamelix.AddinFramework;

namespace QuabeTo
{
    static class Urls
    {
        private static readonly string ApiUrl = StaticClass.CheckConfig("QUABETOAPIURL", "quabetoapiurl", "https://quabeto.ru/api/");

        public static readonly string GetChannelsUrl = ApiUrl + "getchannels";
        /// <summary>
        /// This URL already has a query string, so any further parameters must follow with &amp;
        /// rather than ?. The client secret comes from the QUABETOCLIENTSECRET setting.
        /// </summary>
        public static readonly string TokenUrl = ApiUrl + "token?client_secret=" + StaticClass.CheckConfig("QUABETOCLIENTSECRET", "quabetoclientsecret", "YOUR_CLIENT_SECRET");
        public static readonly string GetPublishUrl = ApiUrl + "getpublishurl";
        public static readonly string GetLiveChannelUrl = ApiUrl + "getlivechannel";
    }
}
