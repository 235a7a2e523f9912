/*
 * Fixed HTTPS endpoints of the site's API for channels, tokens, publish URLs and live channel
 * info.
 */
namespace QuabeTo
{
    static class Urls
    {
        public const string GetChannelsUrl = "https://quabeto.ru/api/getchannels";
        /// <summary>
        /// This URL already has a query string, so any further parameters must follow with &amp;
        /// rather than ?.
        /// </summary>
        public const string TokenUrl = "https://quabeto.ru/api/token?client_secret=YOUR_CLIENT_SECRET";
        public const string GetPublishUrl = "https://quabeto.ru/api/getpublishurl";
        public const string GetLiveChannelUrl = "https://quabeto.ru/api/getlivechannel";
    }
}
