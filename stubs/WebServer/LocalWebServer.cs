// Stand-in for the outside web services the game calls: the painting-of-the-week host (files from a folder), the WeChat share
// server (stores an uploaded PNG, answers {"address": ...} and serves it back) and the Ubbi Dubbi web form. An HTTP server on
// 127.0.0.1 at a free port; GAME_WEB_HOSTS (see WWW) and IXSABEX_URL_PREFIX point the game's addresses at it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace WebServices
{
    public sealed class LocalWebServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly List<KeyValuePair<string, Func<HttpListenerRequest, byte[], Reply>>> routes = new List<KeyValuePair<string, Func<HttpListenerRequest, byte[], Reply>>>();
        readonly List<string> requests = new List<string>();

        public string BaseUrl { get; }

        // "GET /path" for every request served so far, oldest first.
        public string[] Requests { get { lock (requests) return requests.ToArray(); } }

        class Reply
        {
            public int status = 200;
            public string type = "text/plain";
            public byte[] body = new byte[0];
            public static Reply Text(string text, string type) => new Reply { type = type + "; charset=utf-8", body = Encoding.UTF8.GetBytes(text) };
        }

        public LocalWebServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            Task.Run(Serve);
        }

        // GET path + name answers the file name from folder.
        public LocalWebServer ServeFolder(string path, string folder)
        {
            return Route(path, (request, body) =>
            {
                if (request.HttpMethod != "GET") return null;
                string file = Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(request.Url.AbsolutePath.Substring(path.Length))));
                if (!file.StartsWith(Path.GetFullPath(folder) + Path.DirectorySeparatorChar) || !File.Exists(file)) return null;
                string ext = Path.GetExtension(file).ToLowerInvariant();
                return new Reply { type = ext == ".json" ? "application/json" : ext == ".png" ? "image/png" : ext == ".jpg" ? "image/jpeg" : "application/octet-stream", body = File.ReadAllBytes(file) };
            });
        }

        // POST path + "upload" with a PNG body stores it in folder and answers its address under path; GET path + address serves it.
        public LocalWebServer ShareServer(string path, string folder)
        {
            Directory.CreateDirectory(folder);
            Route(path + "upload", (request, body) =>
            {
                if (request.HttpMethod != "POST") return null;
                if (body.Length < 8 || !body.Take(8).SequenceEqual(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }))
                    return new Reply { status = 400, body = Encoding.UTF8.GetBytes("not a PNG picture") };
                string name = Guid.NewGuid().ToString("N") + ".png";
                File.WriteAllBytes(Path.Combine(folder, name), body);
                return Reply.Text("{\"address\": \"pictures/" + name + "\"}", "application/json");
            });
            return ServeFolder(path + "pictures/", folder);
        }

        // POST path with the form field "text" answers the form page with the text in Ubbi Dubbi in its textarea.
        public LocalWebServer UbbiDubbiForm(string path)
        {
            return Route(path, (request, body) =>
            {
                if (request.HttpMethod != "POST" || request.Url.AbsolutePath != path) return null;
                string text = Encoding.UTF8.GetString(body).Split('&').Select(f => f.Split(new[] { '=' }, 2))
                    .Where(f => f.Length == 2 && WebUtility.UrlDecode(f[0]) == "text").Select(f => WebUtility.UrlDecode(f[1])).FirstOrDefault() ?? "";
                return Reply.Text("<html><body><form method=\"post\">\n<textarea name=\"text\" rows=\"9\" cols=\"45\" wrap=\"virtual\" class=\"bgltgrn\" style=\"width:290px;\">" +
                    WebUtility.HtmlEncode(UbbiDubbi(text)) + "</textarea>\n<input type=\"submit\" name=\"into\"></form></body></html>", "text/html");
            });
        }

        // "ub" goes before the first vowel of each run of vowels: "hej" -> "hubej", "Anna" -> "Ubannuba".
        static string UbbiDubbi(string text)
        {
            var result = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (IsVowel(c) && (i == 0 || !IsVowel(text[i - 1])))
                    result.Append(char.IsUpper(c) ? "Ub" + char.ToLowerInvariant(c) : "ub" + c);
                else result.Append(c);
            }
            return result.ToString();
        }

        static bool IsVowel(char c) => "aeiouAEIOU".IndexOf(c) >= 0;

        LocalWebServer Route(string path, Func<HttpListenerRequest, byte[], Reply> handler)
        {
            lock (routes) routes.Add(new KeyValuePair<string, Func<HttpListenerRequest, byte[], Reply>>(path, handler));
            return this;
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            try
            {
                var request = context.Request;
                lock (requests) requests.Add(request.HttpMethod + " " + request.Url.AbsolutePath);
                byte[] body;
                using (var memory = new MemoryStream())
                {
                    request.InputStream.CopyTo(memory);
                    body = memory.ToArray();
                }
                KeyValuePair<string, Func<HttpListenerRequest, byte[], Reply>>[] table;
                lock (routes) table = routes.ToArray();
                Reply reply = table.Where(r => request.Url.AbsolutePath.StartsWith(r.Key, StringComparison.Ordinal))
                    .Select(r => r.Value(request, body)).FirstOrDefault(r => r != null) ?? new Reply { status = 404, body = Encoding.UTF8.GetBytes("not found") };
                context.Response.StatusCode = reply.status;
                context.Response.ContentType = reply.type;
                context.Response.ContentLength64 = reply.body.Length;
                context.Response.OutputStream.Write(reply.body, 0, reply.body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                context.Response.Abort();
            }
        }

        public void Dispose()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }
    }
}
