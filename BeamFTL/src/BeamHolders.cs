/*
 * Plain field holders the JSON answers are copied into (moved here from BeamAuth.cs). Shared with
 * Beam like ApiBase (namespace Beam with the symbol BEAM).
 */
using System;
using System.Collections.Generic;

#if BEAM
namespace Beam
#else
namespace BeamFTL
#endif
{
    using ApiBase;

    /// <summary>
    /// Access and refresh token pair with its type and lifetime, as stored in and read from the
    /// profile.
    /// </summary>
    public class AuthToken
    {
        public string access_token;
        public string token_type;
        public int expires_in;
        public string refresh_token;

        /// <summary>
        /// Throws ArgumentException when ResponseHelper reports the response as null or
        /// unsuccessful; otherwise copies the four fields.
        /// </summary>
        public static AuthToken FromJsonToken(AuthTokenJson jsonToken)
        {
            if (ResponseHelper.IsNullOrUnsuccessful(jsonToken))
            {
                throw new ArgumentException();
            }

            return new AuthToken
            {
                access_token = jsonToken.access_token,
                token_type = jsonToken.token_type,
                expires_in = jsonToken.expires_in,
                refresh_token = jsonToken.refresh_token
            };
        }
    }

    public class BeamProtocol
    {
        public string type;
        /// <summary>
        /// Copies only the protocol type; throws ArgumentException on a null or unsuccessful
        /// response.
        /// </summary>
        public static BeamProtocol FromJsonToken(BeamProtocolJson jsonToken)
        {
            if (ResponseHelper.IsNullOrUnsuccessful(jsonToken))
            {
                throw new ArgumentException();
            }
            return new BeamProtocol
            {
                type = jsonToken.type
            };
        }
    }

    public class BeamIngest
    {
        public string name;
        public string host;
        public string pingTest;
        public List<BeamProtocolJson> protocols;
        public string error;
        public string error_description;

        /// <summary>
        /// Copies name, host and ping test only, so protocols and the error fields stay at their
        /// defaults; throws ArgumentException on a null or unsuccessful response.
        /// </summary>
        public static BeamIngest FromJsonToken(BeamIngestJson jsonToken)
        {
            if (ResponseHelper.IsNullOrUnsuccessful(jsonToken))
            {
                throw new ArgumentException();
            }
            return new BeamIngest
            {
                name = jsonToken.name,
                host = jsonToken.host,
                pingTest = jsonToken.pingTest
            };
        }
    }

    public class BeamChannel
    {
        public string id;
        public string token;
        public bool online;
        public bool featured;
        public bool partnered;
        public bool transcodingEnabled;
        public bool suspended;
        public string name;
        public string audience;
        /// <summary>
        /// Empty when the token lacks the stream key permission; GetChannelFromId then refreshes
        /// the token and fetches again.
        /// </summary>
        public string streamKey;
        public string viewersTotal;
        public string viewersCurrent;
        public string numFollowers;
        public string description;
        public bool interactive;
        public string ftl;
        public bool hasVod;
        public string createdAt;
        public string updatedAt;
        public string deletedAt;
        public string userId;
        public string coverId;
        public string thumbnailId;

        /// <summary>
        /// Field-by-field copy of the channel response; throws ArgumentException on a null or
        /// unsuccessful response.
        /// </summary>
        public static BeamChannel FromJsonToken(BeamChannelJson jsonToken)
        {
            if (ResponseHelper.IsNullOrUnsuccessful(jsonToken))
            {
                throw new ArgumentException();
            }
            return new BeamChannel
            {
                id = jsonToken.id,
                token = jsonToken.token,
                online = jsonToken.online,
                featured = jsonToken.featured,
                partnered = jsonToken.partnered,
                transcodingEnabled = jsonToken.transcodingEnabled,
                suspended = jsonToken.suspended,
                name = jsonToken.name,
                audience = jsonToken.audience,
                streamKey = jsonToken.streamKey,
                viewersTotal = jsonToken.viewersTotal,
                viewersCurrent = jsonToken.viewersCurrent,
                numFollowers = jsonToken.numFollowers,
                description = jsonToken.description,
                interactive = jsonToken.interactive,
                ftl = jsonToken.ftl,
                hasVod = jsonToken.hasVod,
                createdAt = jsonToken.createdAt,
                updatedAt = jsonToken.updatedAt,
                deletedAt = jsonToken.deletedAt,
                userId = jsonToken.userId,
                coverId = jsonToken.coverId,
                thumbnailId = jsonToken.thumbnailId
            };
        }
    }

    public class BeamUser
    {
        public string level;
        public string id;
        public string username;
        public string email;
        public bool verified;
        public string experience;
        public string sparks;
        public string avatarUrl;
        public bool allowEmail;
        public string bio;
        public string createdAt;
        public string updatedAt;
        public string deletedAt;
        public BeamChannel channel;
        public bool hasTwoFactor;

        /// <summary>
        /// Converts the nested channel with BeamChannel.FromJsonToken, so a missing or unsuccessful
        /// channel makes the whole user conversion throw ArgumentException.
        /// </summary>
        public static BeamUser FromJsonToken(BeamUserJson jsonToken)
        {
            if (ResponseHelper.IsNullOrUnsuccessful(jsonToken))
            {
                throw new ArgumentException();
            }

            return new BeamUser
            {
                level = jsonToken.level,
                id = jsonToken.id,
                username = jsonToken.username,
                email = jsonToken.email,
                verified = jsonToken.verified,
                experience = jsonToken.experience,
                sparks = jsonToken.sparks,
                avatarUrl = jsonToken.avatarUrl,
                allowEmail = jsonToken.allowEmail,
                bio = jsonToken.bio,
                createdAt = jsonToken.createdAt,
                updatedAt = jsonToken.updatedAt,
                deletedAt = jsonToken.deletedAt,
                channel = BeamChannel.FromJsonToken(jsonToken.channel),
                hasTwoFactor = jsonToken.hasTwoFactor
            };
        }
    }
}
