/*
 * The streaming cloud's transcoder API. API_URL is its REST base (setting WOWZAAPIURL, ending in
 * "/"); every call carries the account's API key and access key as headers. A refusal comes back
 * as an unsuccessful answer with the site's message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web.Script.Serialization;
using BriviRa.Quamelix.AddinFramework;

namespace Wowza
{
    internal static class WowzaApi
    {
        public static readonly string API_URL = StaticClass.CheckConfig("WOWZAAPIURL", "wowzaapiurl", "https://api.cloud.wowza.com/api/v1/");

        /// <summary>
        /// One call with the keys; its answer, or null when the site cannot be reached or answers
        /// no JSON (logged).
        /// </summary>
        public static T Call<T>(string method, string path, string apiKey, string accessKey) where T : Response, new()
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(API_URL + path);
                request.Method = method;
                request.Headers["wsc-api-key"] = apiKey;
                request.Headers["wsc-access-key"] = accessKey;
                if (method == "PUT")
                    request.ContentLength = 0;

                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    response = (HttpWebResponse)ex.Response;
                }
                using (response)
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    var answer = new JavaScriptSerializer().Deserialize<T>(reader.ReadToEnd()) ?? new T();
                    answer.StatusCode = response.StatusCode;
                    return answer;
                }
            }
            catch (Exception ex) when (ex is WebException || ex is ArgumentException || ex is InvalidOperationException)
            {
                Utils.LogException(ex);
                return null;
            }
        }
    }

    /// <summary>An answer of the API: successful with a 2xx status, else error and message tell why.</summary>
    public class Response : IResponse
    {
        public string error;
        public string message;
        public HttpStatusCode StatusCode;

        public bool IsSuccessful
        {
            get { return (int)StatusCode >= 200 && (int)StatusCode < 300; }
        }

        public string ErrorMessage
        {
            get { return message ?? error; }
        }
    }

    public class Transcoder
    {
        public string id;
        public string name;
        public string state;
        public string ingest_url;
        public string stream_name;
    }

    /// <summary>The answer of GET transcoders.</summary>
    public class TranscoderList : Response
    {
        public List<Transcoder> transcoders;
    }

    /// <summary>The answer of GET transcoders/{id}, its state, start and stop.</summary>
    public class TranscoderAnswer : Response
    {
        public Transcoder transcoder;
    }
}
