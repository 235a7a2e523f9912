/*
 * What a broadcast is announced with: the game played and a description.
 */
namespace Sina
{
    public class StreamDetails
    {
        public string GameName { get; set; }
        public string Description { get; set; }
    }
}
