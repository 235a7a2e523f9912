/*
 * The API's answers as OAuthTwitch reads them through Utils.FromJson: public fields named like the
 * JSON members. A refusal comes as {error, message, status}, status a number the fields take as text.
 */
using System.Collections.Generic;

namespace BriviRa.Quamelix.AddIn
{
	/// <summary>
	/// The token endpoint's answer; SaveToken keeps it as JSON in the profile. A refused grant
	/// carries error, message and status instead of the token.
	/// </summary>
	public class OAuthResultNewToken
	{
		public string access_token;
		public string refresh_token;
		public List<string> scope;
		public string error;
		public string message;
		public string status;
	}

	/// <summary>
	/// A channel; stream_key only comes with the signed-in user's own channel, and _id is the key
	/// the newer API addresses it by.
	/// </summary>
	public class OAuthTwitchChannel
	{
		public string _id;
		public string name;
		public string display_name;
		public string url;
		public string status;
		public string logo;
		public string stream_key;
		public bool partner;
	}

	public class OAuthTwitchUser
	{
		public string _id;
		public string name;
		public string display_name;
	}

	/// <summary>stream is null while the channel is offline.</summary>
	public class OAuthResultStream
	{
		public OAuthTwitchStream stream;
	}

	public class OAuthTwitchStream
	{
		public int viewers;
		public OAuthTwitchChannel channel;
	}

	public class OAuthResultIngest
	{
		public List<OAuthTwitchIngest> ingests;
	}

	/// <summary>url_template holds "{stream_key}" where the key goes.</summary>
	public class OAuthTwitchIngest
	{
		public object _id;
		public string name;
		public string url_template;
	}

	public class OAuthTwitchError
	{
		public string error;
		public string message;
		public string status;
	}

	/// <summary>The answer to a commercial: its length in seconds and the site's message.</summary>
	public class OAuthTwitchAd
	{
		public int Length;
		public string Message;
	}

	/// <summary>The API root's answer: the token sent with the request, as the site sees it.</summary>
	public class OAuthTokenResult
	{
		public OAuthTokenStatus token;
	}

	public class OAuthTokenStatus
	{
		public bool valid;
		public string user_name;
		public OAuthTokenAuthorization authorization;
	}

	public class OAuthTokenAuthorization
	{
		public List<string> scopes;
	}

	public class Games
	{
		public List<Game> games;
	}

	public class Game
	{
		public int _id;
		public string name;
	}
}
