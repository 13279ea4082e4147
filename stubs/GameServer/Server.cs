// Part of the stand-in game server: the HTTP listener, the asset CDN (manifest, bundles, blank images), pages and Main.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class Server : IDisposable
    {
        public State State { get; }
        public int Port { get; private set; }
        public string BaseUrl => "http://127.0.0.1:" + Port + "/";
        public string DataFolder { get; }
        public Action<string> Log;   // optional request log (Main prints it)

        static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");
        internal static readonly JsonSerializerSettings JsonIn = new JsonSerializerSettings
        { DateParseHandling = DateParseHandling.None, NullValueHandling = NullValueHandling.Ignore };

        HttpListener listener;
        readonly Api api;

        public Server(int port = 0, string dataFolder = null)
        {
            Port = port;
            DataFolder = dataFolder ?? Path.Combine(AppContext.BaseDirectory, "Data");
            var catalogue = JsonConvert.DeserializeObject<Catalogue>(File.ReadAllText(Path.Combine(DataFolder, "catalogue.json")), JsonIn);
            State = new State(catalogue) { Maintenance = Environment.GetEnvironmentVariable("BOK_SERVER_MAINTENANCE") == "1" };
            api = new Api(this);
        }

        public void Start()
        {
            if (listener != null) return;
            for (int attempt = 0; ; attempt++)
            {
                int port = Port;
                if (port == 0) { var t = new TcpListener(IPAddress.Loopback, 0); t.Start(); port = ((IPEndPoint)t.LocalEndpoint).Port; t.Stop(); }
                var l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try { l.Start(); }
                catch (HttpListenerException) when (Port == 0 && attempt < 10) { l.Close(); continue; }
                listener = l; Port = port;
                break;
            }
            var running = listener;
            Task.Run(async () =>
            {
                while (running.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = await running.GetContextAsync(); } catch { break; }
                    _ = Task.Run(() => Serve(ctx));
                }
            });
        }

        public void Stop()
        {
            var l = listener; listener = null;
            if (l == null) return;
            try { l.Stop(); l.Close(); } catch { }
        }

        public void Dispose() => Stop();

        void Serve(HttpListenerContext ctx)
        {
            var req = ctx.Request; var res = ctx.Response;
            try
            {
                string path = Uri.UnescapeDataString(req.Url.AbsolutePath).TrimStart('/');
                Log?.Invoke(req.HttpMethod + " " + path);
                if (req.HttpMethod == "POST" && api.Has(path))
                {
                    string body; using (var r = new StreamReader(req.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
                    JObject post;
                    try { post = ParseObject(body); } catch (JsonException) { post = null; }
                    if (post == null) { Send(res, 400, "text/plain", "malformed body"); return; }
                    string json = api.Handle(path, post).ToString(Formatting.None);
                    Log?.Invoke("  -> " + (json.Length > 300 ? json.Substring(0, 300) + "..." : json));
                    Send(res, 200, "application/json", json);
                }
                else if (req.HttpMethod == "GET" || req.HttpMethod == "HEAD") ServeGet(res, path);
                else Send(res, 404, "text/plain", "not found");
            }
            catch (Exception e)
            {
                Log?.Invoke("  !! " + e);
                try { Send(res, 500, "text/plain", e.Message); } catch { }
            }
        }

        static JObject ParseObject(string text)
        {
            using var r = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None };
            var t = JToken.ReadFrom(r) as JObject;
            return t != null && !r.Read() ? t : null;
        }

        static void Send(HttpListenerResponse res, int code, string type, string text) => Send(res, code, type + "; charset=utf-8", Encoding.UTF8.GetBytes(text));
        static void Send(HttpListenerResponse res, int code, string type, byte[] data)
        {
            res.StatusCode = code; res.ContentType = type; res.ContentLength64 = data.Length;
            res.OutputStream.Write(data, 0, data.Length);
            res.Close();
        }

        string BundleFolder => Path.Combine(DataFolder, "assets", "bundles");

        void ServeGet(HttpListenerResponse res, string path)
        {
            if (path == "") { Send(res, 200, "text/plain", "stand-in game server " + BaseUrl); return; }
            if (State.AssetsDown && path.StartsWith("assets/")) { Send(res, 503, "text/plain", "down"); return; }
            if (path == "assets/manifest") { Send(res, 200, "application/json", Manifest().ToString(Formatting.None)); return; }
            if (path.StartsWith("assets/bundles/"))
            {
                string name = path.Substring("assets/bundles/".Length);
                string root = Path.GetFullPath(BundleFolder) + Path.DirectorySeparatorChar;
                string file = Path.GetFullPath(Path.Combine(BundleFolder, name + ".json"));
                if (!File.Exists(file)) file = Path.GetFullPath(Path.Combine(BundleFolder, name));
                if (file.StartsWith(root) && File.Exists(file)) { Send(res, 200, "application/json", File.ReadAllBytes(file)); return; }
            }
            else if (path.StartsWith("assets/images/"))
            {
                string id = path.Substring("assets/images/".Length);
                if (!ImageIds().Contains(id)) id = Path.ChangeExtension(id, null);
                if (ImageIds().Contains(id)) { Send(res, 200, "image/png", BlankPng); return; }
            }
            else if (path.StartsWith("pages/") && path.Length > 6 && path.Substring(6).All(c => char.IsLetterOrDigit(c) || c == '_' || c == '-'))
            {
                string name = path.Substring(6);
                Send(res, 200, "text/html", "<!DOCTYPE html><html><head><title>" + name + "</title></head><body><h1>" + name +
                    "</h1><p>Stand-in page of the game server.</p></body></html>");
                return;
            }
            Send(res, 404, "text/plain", "not found");
        }

        // {"version": asset version, "bundles": [{name, hash (md5 of the file), size}]} for every file under Data/assets/bundles.
        public JObject Manifest()
        {
            var list = new JArray();
            if (Directory.Exists(BundleFolder))
                foreach (var f in Directory.GetFiles(BundleFolder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string rel = Path.GetRelativePath(BundleFolder, f).Replace('\\', '/');
                    string ext = Path.GetExtension(rel);
                    var bytes = File.ReadAllBytes(f);
                    list.Add(new JObject
                    {
                        ["name"] = ext.Length > 0 ? rel.Substring(0, rel.Length - ext.Length) : rel,
                        ["hash"] = Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant(),
                        ["size"] = bytes.LongLength,
                    });
                }
            string version; lock (State.Sync) version = State.Catalogue.asset_version;
            return new JObject { ["version"] = version, ["bundles"] = list };
        }

        // Every image id named in the catalogue (any property whose name has "image" or "thumbnail") plus extra_images.
        public HashSet<string> ImageIds()
        {
            JObject root; lock (State.Sync) root = JObject.FromObject(State.Catalogue);
            var ids = new HashSet<string>(root.SelectTokens("extra_images[*]").Select(t => (string)t));
            foreach (var p in root.Descendants().OfType<JProperty>())
                if ((p.Name.Contains("image") || p.Name.Contains("thumbnail")) && p.Value.Type == JTokenType.String && (string)p.Value != "")
                    ids.Add((string)p.Value);
            return ids;
        }

        public static int Main(string[] args)
        {
            int port = args.Length > 0 && int.TryParse(args[0], out var p) ? p : 0;
            using var server = new Server(port, args.Length > 1 ? args[1] : null);
            server.Log = Console.WriteLine;
            server.Start();
            Console.WriteLine(server.BaseUrl);
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            new Thread(() => { try { while (Console.In.ReadLine() != null) { } } catch { } done.Set(); }) { IsBackground = true }.Start();
            done.Wait();
            return 0;
        }
    }
}
