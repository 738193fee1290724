// Stand-in for the game's backend server, its HTTP side: POST /parse/functions/<name> with form or JSON fields
// answers {"result": ...} (errors: status 400 and {"code":..,"error":..}), GET /<path> serves files/<path>
// (a song audio path that data.json lists and files/ lacks gets the one silent placeholder, files/audio/silence.mp3).
// Listens on 127.0.0.1 only; requests are handled one at a time.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ParseServer
{
    public class Server
    {
        const string FunctionsPath = "/parse/functions/";

        readonly HttpListener listener = new HttpListener();
        readonly string folder = AppContext.BaseDirectory;
        Backend backend;

        /// <summary>Where each call is written, one line a call.</summary>
        public TextWriter Log = TextWriter.Null;
        public int Port { get; private set; }
        /// <summary>The root of the song files, e.g. http://127.0.0.1:1337/.</summary>
        public string BaseUrl => "http://127.0.0.1:" + Port + "/";
        /// <summary>The game's server URL setting (RemoteConfig parseURL).</summary>
        public string ParseUrl => BaseUrl + "parse";

        /// <summary>Port 0 picks a free one.</summary>
        public void Start(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            backend = new Backend(JObject.Parse(File.ReadAllText(Path.Combine(folder, "data.json"))), BaseUrl);
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "ParseServer" }.Start();
        }

        /// <summary>Ends the current challenge season: the next season starts and the ended one can be claimed.</summary>
        public void EndChallenge() => backend.EndChallenge();

        public void Stop()
        {
            listener.Close();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; } // closed by Stop
                try { Handle(context.Request, context.Response); }
                catch (Exception e) { Log.WriteLine("ParseServer: " + e.Message); }
                finally { context.Response.Close(); }
            }
        }

        void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath;
            Log.WriteLine(request.HttpMethod + " " + path);
            if (request.HttpMethod == "POST" && path.StartsWith(FunctionsPath))
            {
                string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                try
                {
                    JObject fields = Fields(body, request.ContentType);
                    JToken result = backend.Call(path.Substring(FunctionsPath.Length), fields);
                    Send(response, 200, new JObject { ["result"] = result });
                }
                catch (CloudError e) { Send(response, 400, e.Body); }
                catch (Exception e) { Send(response, 400, CloudError.Failed(e.Message).Body); }
                return;
            }
            string root = Path.GetFullPath(Path.Combine(folder, "files")) + Path.DirectorySeparatorChar;
            string file = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(path).TrimStart('/')));
            if (!File.Exists(file) && backend.ListsAudio(Uri.UnescapeDataString(path).TrimStart('/'))) file = Path.Combine(root, "audio", "silence.mp3");
            if (request.HttpMethod == "GET" && file.StartsWith(root) && File.Exists(file))
            {
                byte[] bytes = File.ReadAllBytes(file);
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                return;
            }
            Send(response, 404, CloudError.Failed("not found: " + path).Body);
        }

        /// <summary>JSON bodies as they are; form fields as strings, as the client sends every value.</summary>
        static JObject Fields(string body, string contentType)
        {
            if (contentType != null && contentType.StartsWith("application/json"))
                return body.Trim().Length == 0 ? new JObject() : JObject.Parse(body);
            var fields = new JObject();
            var form = HttpUtility.ParseQueryString(body);
            foreach (string key in form.AllKeys)
                if (key != null) fields[key] = form[key];
            return fields;
        }

        static void Send(HttpListenerResponse response, int status, JObject body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
            response.StatusCode = status;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }

    /// <summary>A failed cloud call: the body the client gets with status 400.</summary>
    public class CloudError : Exception
    {
        public readonly JObject Body;

        public CloudError(JObject body) : base(body.ToString(Formatting.None)) { Body = body; }

        /// <summary>Parse's code for a cloud function that failed.</summary>
        public static CloudError Failed(string message) => new CloudError(new JObject { ["code"] = 141, ["error"] = message });
    }
}
