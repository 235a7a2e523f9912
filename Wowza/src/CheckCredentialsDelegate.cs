/*
 * Declares a callback that takes the credentials to check and returns a bool.
 */
namespace Wowza
{
    internal delegate bool CheckCredentialsDelegate(string credentials);
}
