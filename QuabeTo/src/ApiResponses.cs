/*
 * Answers of the site's API: the account's channels, a channel's publish URL, and the error body
 * of a refused request.
 */
using System.Collections.Generic;

namespace QuabeTo
{
    /// <summary>One channel; getlivechannel also gives its current viewer count.</summary>
    public class ChannelJson
    {
        public string id;
        public string name;
        public int viewers;
    }

    public class ChannelsJson
    {
        public List<ChannelJson> channels;
    }

    public class PublishUrlJson
    {
        public string rtmp_url;
        public string stream_key;
    }

    public class ErrorJson
    {
        public string error;
        public string message;
    }
}
