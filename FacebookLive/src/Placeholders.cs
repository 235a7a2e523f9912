/*
 * Targets of using-aliases in StreamPopup.cs that nothing uses.
 */
namespace FacebookLive.CefLibrary
{
}

namespace FacebookLive.FacebookVideo
{
}

namespace FacebookLive.ApiBase
{
    static class Logger
    {
    }
}
