/*
 * The site's web API. HOST_URL is the site's address (setting EVDENEXAPIURL, ending in "/"): the
 * API lies under it, and a channel's public page is HOST_URL followed by the channel name.
 */
using System;
using System.IO;
using System.Net;
using System.Web.Script.Serialization;
using BriviRa.Quamelix.AddinFramework;

namespace Evdenex
{
    static class Api
    {
        public static readonly string HOST_URL = StaticClass.CheckConfig("EVDENEXAPIURL", "evdenexapiurl", "https://www.evdenex.com/");

        /// <summary>
        /// The account, channel and ingest a static key belongs to. A refused key or an unreachable
        /// site throws the WebException.
        /// </summary>
        public static AuthenticateJson Authenticate(string staticKey)
        {
            var request = (HttpWebRequest)WebRequest.Create(HOST_URL + "api/authenticate?static_key=" + Uri.EscapeDataString(staticKey));
            request.Method = "GET";
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return new JavaScriptSerializer().Deserialize<AuthenticateJson>(reader.ReadToEnd());
        }
    }

    /// <summary>The answer of api/authenticate.</summary>
    public class AuthenticateJson
    {
        public string username;
        public string channel;
        public string rtmp_url;
        public string stream_key;
    }
}
