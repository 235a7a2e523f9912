/*
 * The web API of a ZENRATEC DJ2, at the address and port the user gives (http://ip:port). A login
 * gives a token; the user and setting calls go to the device of the last login.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using ZENRATEC.ApiBase;

namespace ZENRATEC
{
    static class Api
    {
        private static string baseUrl;

        /// <summary>
        /// Logs in to the device at url. A refused login or an unreachable device throws the
        /// WebException.
        /// </summary>
        public static AuthToken GetAccessToken(string url, string user, string pass)
        {
            baseUrl = url;
            var request = (HttpWebRequest)WebRequest.Create(url + "/api/login");
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            var body = Encoding.UTF8.GetBytes("user=" + Uri.EscapeDataString(user) + "&pass=" + Uri.EscapeDataString(pass));
            using (var stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);
            return Read<AuthToken>(request);
        }

        /// <summary>The token's user, or null when the device knows no user for it.</summary>
        public static User GetUser(string token)
        {
            try
            {
                var user = Read<User>(WebRequest.Create(baseUrl + "/api/user?token=" + Uri.EscapeDataString(token)));
                return user != null && user.data != null ? user : null;
            }
            catch (WebException ex)
            {
                Utility.WriteException(ex);
                return null;
            }
        }

        /// <summary>The device's settings, among them its RTMP ingest. Failures throw.</summary>
        public static Setting GetSetting(string token)
        {
            return Read<Setting>(WebRequest.Create(baseUrl + "/api/setting?token=" + Uri.EscapeDataString(token)));
        }

        /// <summary>What the device at url says it is; failures throw.</summary>
        public static DeviceInfo GetDevice(string url, int timeout)
        {
            var request = WebRequest.Create(url + "/");
            request.Timeout = timeout;
            return Read<DeviceInfo>(request);
        }

        /// <summary>
        /// An error answer (a refused login) comes inside the WebException; it is closed too, as
        /// an open one holds its connection and later calls to the device wait for it.
        /// </summary>
        private static T Read<T>(WebRequest request)
        {
            try
            {
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return new JavaScriptSerializer().Deserialize<T>(reader.ReadToEnd());
            }
            catch (WebException ex) when (ex.Response != null)
            {
                ex.Response.Close();
                throw;
            }
        }
    }

    /// <summary>The answer of api/login.</summary>
    public class AuthToken
    {
        public TokenData data;

        public class TokenData
        {
            public string token;
        }
    }

    /// <summary>The answer of api/user: scope 0 and 1 are administrators.</summary>
    public class User
    {
        public UserData data;

        public class UserData
        {
            public int scope;
        }
    }

    /// <summary>The answer of api/setting.</summary>
    public class Setting
    {
        public SettingData data;

        public class SettingData
        {
            public string rtmp_url;
            public string stream_name;
        }
    }

    /// <summary>The answer of the device's root page.</summary>
    public class DeviceInfo
    {
        public DeviceData data;

        public class DeviceData
        {
            public string model;
        }
    }
}
