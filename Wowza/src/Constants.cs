/*
 * Defines one shared string constant, "0", for the namespace.
 */
namespace Wowza
{
    internal static class Constants
    {
        public const string NULL_PLACEHOLDER = "0";
    }
}
