/*
 * The service's JSON answers as public fields (JavaScriptSerializer; numbers also fill string
 * fields such as id). Each carries the OAuth error fields: an answer with "error" set is
 * unsuccessful. Shared with Beam like Api.cs.
 */
using System.Collections.Generic;
using System.Diagnostics;

#if BEAM
namespace Beam.ApiBase
#else
namespace BeamFTL.ApiBase
#endif
{
    public interface IResponse
    {
        bool IsSuccessful { get; }
    }

    public class Response : IResponse
    {
        public string error;
        public string error_description;

        public bool IsSuccessful
        {
            get { return string.IsNullOrEmpty(error); }
        }
    }

    internal static class ResponseHelper
    {
        internal static bool IsNullOrUnsuccessful(IResponse response)
        {
            return response == null || !response.IsSuccessful;
        }

        /// <summary>The error's description, else its code, for an unsuccessful answer; defaultMessage otherwise.</summary>
        internal static string GetErrorMessageOrDefault(Response response, string defaultMessage)
        {
            if (response == null || response.IsSuccessful)
                return defaultMessage;
            return string.IsNullOrEmpty(response.error_description) ? response.error : response.error_description;
        }
    }

    #region Answers

    public class AuthTokenJson : Response
    {
        public string access_token;
        public string token_type;
        public string refresh_token;
        public int expires_in;
    }

    public class BeamProtocolJson : Response
    {
        public string type;
    }

    public class BeamIngestJson : Response
    {
        public string name;
        public string host;
        public string pingTest;
        public List<BeamProtocolJson> protocols;
    }

    public class BeamChannelJson : Response
    {
        public string id, token, name, audience, streamKey, viewersTotal, viewersCurrent, numFollowers, description, ftl,
            createdAt, updatedAt, deletedAt, userId, coverId, thumbnailId;
        public bool online, featured, partnered, transcodingEnabled, suspended, interactive, hasVod;
    }

    public class BeamUserJson : Response
    {
        public string level, id, username, email, experience, sparks, avatarUrl, bio, createdAt, updatedAt, deletedAt;
        public bool verified, allowEmail, hasTwoFactor;
        public BeamChannelJson channel;
    }

    #endregion

    internal static class Utility
    {
        internal static void WriteToDebugView(string msg, string category = null)
        {
            Trace.WriteLine(msg, category);
        }
    }
}
