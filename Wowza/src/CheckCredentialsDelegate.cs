/*
 * Declares a callback that takes a short token and returns a bool.
 */
namespace Wowza
{
    internal delegate bool CheckCredentialsDelegate(string shortToken);
}
