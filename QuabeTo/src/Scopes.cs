/*
 * Scope names, sent as plain strings in the scope parameter, for reading or writing user and
 * channel data.
 */
namespace QuabeTo
{
    static class Scopes
    {
        public const string UserRead = "user_read";
        public const string UserWrite = "user_write";
        public const string UserSchedule = "user_schedule";
        public const string UserFavorites = "user_favorites";
        public const string ChannelRead = "channel_read";
        public const string ChannelWrite = "channel_write";
    }
}
