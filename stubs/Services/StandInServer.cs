/*
 * STAND-IN for the streaming sites' web APIs (see README): one HttpListener on 127.0.0.1 that hands
 * each request to the site its first path segment names (/<site>/...), or, for the stand-in's own
 * routes, its second (/_admin/<site>/...). The ZENRATEC device answers at the root of a second
 * port, DevicePort (the server's port + 1000), as a device on the network does. Every answer comes
 * from the site's state and the request.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;

namespace Services
{
    public class Request
    {
        public Request(HttpListenerRequest request)
        {
            Method = request.HttpMethod;
            Url = request.Url;
            Host = request.Url.Host;
            Authority = request.Url.GetLeftPart(UriPartial.Authority);
            Query = request.QueryString;
            var body = new MemoryStream();
            request.InputStream.CopyTo(body);
            Body = Encoding.UTF8.GetString(body.ToArray());
            Form = HttpUtility.ParseQueryString(Body);
            Files = new Dictionary<string, FilePart>();
            var type = request.ContentType ?? "";
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
                ReadMultipart(body.ToArray(), type.Substring(type.IndexOf("boundary=", StringComparison.Ordinal) + 9).Trim('"'));
            Headers = request.Headers;
            Authorization = request.Headers["Authorization"];
        }

        public string Method { get; private set; }
        /// <summary>The address as the client asked for it.</summary>
        public Uri Url { get; private set; }
        public string Host { get; private set; }
        /// <summary>"http://host:port" of the request.</summary>
        public string Authority { get; private set; }
        public NameValueCollection Query { get; private set; }
        /// <summary>The body as it came (e.g. JSON); empty without one.</summary>
        public string Body { get; private set; }
        /// <summary>The fields of a form body (application/x-www-form-urlencoded or multipart/form-data); empty without one.</summary>
        public NameValueCollection Form { get; private set; }
        /// <summary>The files of a multipart/form-data body, by field name.</summary>
        public Dictionary<string, FilePart> Files { get; private set; }
        public NameValueCollection Headers { get; private set; }
        public string Authorization { get; private set; }

        /// <summary>
        /// The parts of a multipart/form-data body: text fields into Form, files (parts with a
        /// file name) into Files. Parts are read as Latin-1 so that a file's bytes come back as sent.
        /// </summary>
        private void ReadMultipart(byte[] body, string boundary)
        {
            var latin1 = Encoding.GetEncoding(28591);
            Form = new NameValueCollection();
            foreach (var part in latin1.GetString(body).Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                var split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (split < 0)
                    continue;
                var head = part.Substring(0, split);
                var content = part.Substring(split + 4, Math.Max(0, part.Length - split - 6));
                var name = Regex.Match(head, "name=\"([^\"]*)\"").Groups[1].Value;
                var file = Regex.Match(head, "filename=\"([^\"]*)\"");
                if (file.Success)
                    Files[name] = new FilePart { FileName = file.Groups[1].Value, ContentType = Regex.Match(head, "Content-Type: *(\\S+)").Groups[1].Value, Data = latin1.GetBytes(content) };
                else
                    Form[name] = Encoding.UTF8.GetString(latin1.GetBytes(content));
            }
        }
    }

    public class FilePart
    {
        public string FileName, ContentType;
        public byte[] Data;
    }

    public class Reply
    {
        public int Status = 200;
        public object Body;
        /// <summary>Where a redirect (Status 302) sends the client.</summary>
        public string Location;

        public static Reply Ok(object body)
        {
            return new Reply { Body = body };
        }

        public static Reply Error(int status, string error, string message)
        {
            return new Reply { Status = status, Body = new { error, message } };
        }

        /// <summary>Sends the client to location (302).</summary>
        public static Reply Redirect(string location)
        {
            return new Reply { Status = 302, Location = location, Body = new { location } };
        }
    }

    /// <summary>One site: its API routes and the stand-in's admin routes, called one at a time.</summary>
    public abstract class Site
    {
        public abstract Reply Handle(string path, Request request);
        public abstract Reply Admin(string path, Request request);
    }

    public class StandInServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Site> _sites;

        public StandInServer(int port)
        {
            Port = port;
            DevicePort = port + 1000;
            var data = AppDomain.CurrentDomain.BaseDirectory;
            var beam = new BeamSite(Path.Combine(data, "Beam", "accounts.json"));
            _sites = new Dictionary<string, Site>(StringComparer.OrdinalIgnoreCase)
            {
                { "quabeto", new QuabeToSite(Path.Combine(data, "QuabeTo", "accounts.json")) },
                { "evdenex", new EvdenexSite(Path.Combine(data, "Evdenex", "accounts.json")) },
                { "fenvolor", new FenvolorSite(Path.Combine(data, "Fenvolor", "accounts.json")) },
                { "wowza", new WowzaSite(Path.Combine(data, "Wowza", "accounts.json")) },
                { "talktv", new TalkTVSite(Path.Combine(data, "TalkTV", "accounts.json")) },
                { "sina", new SinaSite(Path.Combine(data, "Sina", "accounts.json")) },
                { "livestream", new LivestreamSite(Path.Combine(data, "Livestream", "accounts.json")) },
                { "zenratec", new ZENRATECDevice(Path.Combine(data, "ZENRATEC", "device.json")) },
                { "facebook", new FacebookSite(Path.Combine(data, "Facebook", "graph.json")) },
                { "beam", beam },
                { "mixer", beam },
                { "youtube", new YouTubeSite(Path.Combine(data, "YouTube", "accounts.json")) },
                { "ustream", new UStreamSite(Path.Combine(data, "UStream", "accounts.json")) },
                { "twitch", new TwitchSite(Path.Combine(data, "Twitch", "accounts.json")) }
            };
            _listener.Prefixes.Add(BaseUrl);
            _listener.Prefixes.Add("http://127.0.0.1:" + DevicePort + "/");
            _listener.Prefixes.Add("http://localhost:" + DevicePort + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public int Port { get; private set; }
        public int DevicePort { get; private set; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(state => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            var device = context.Request.Url.Port == DevicePort;
            var admin = !device && segments[0] == "_admin";
            var rest = device ? new[] { "zenratec" }.Concat(segments).ToArray() : segments.Skip(admin ? 1 : 0).ToArray();
            Site site;
            Reply reply;
            if (rest.Length < 2 || !_sites.TryGetValue(rest[0], out site))
            {
                reply = Reply.Error(404, "not_found", "No such route.");
            }
            else
            {
                var path = string.Join("/", rest.Skip(1));
                var request = new Request(context.Request);
                lock (site)
                    reply = admin ? site.Admin(path, request) : site.Handle(path, request);
            }

            var body = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(reply.Body));
            try
            {
                context.Response.StatusCode = reply.Status;
                if (reply.Location != null)
                    context.Response.RedirectLocation = reply.Location;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception ex) when (ex is ObjectDisposedException || ex is HttpListenerException)
            {
                // The listener already answered (a POST without a length) or the client went away.
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
