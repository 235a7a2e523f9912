/*
 * Sign-in of a push channel: the channel's own RTMP URL (with the client id) and stream name, and
 * the stream name as the only channel. The host's base StreamAuth does all of this; the RTMP
 * custom authentication with user name and password happens in the host's RTMP output.
 */
using BriviRa.Quamelix.AddinFramework;

namespace Akamai
{
    public class AkamaiAuth : OAuth
    {
    }
}
