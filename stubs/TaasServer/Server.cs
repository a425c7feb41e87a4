// Stand-in for the upload web service that 005_TaasWebServiceClient talks to: log-in with a
// session cookie, legal terms, upload keys, workspace usage, chunked uploads and cancelling one, on
// 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;

namespace TaasServer
{
    public class Server : IDisposable
    {
        const int TermsVersion = 3;
        const string Terms = "Terms of service, version 3.\nUploaded files are used only to diagnose the case they are filed with.";
        const string AuthCookie = ".ASPAUTH";

        readonly HttpListener listener = new HttpListener();
        readonly string user, password, folder;
        readonly HashSet<string> sessions = new HashSet<string>();
        readonly Dictionary<string, string> keys = new Dictionary<string, string>();
        readonly Dictionary<string, Upload> uploads = new Dictionary<string, Upload>();
        int agreedVersion;

        class Upload
        {
            public string FileName;
            public long Size;
            public int ChunkSize;
            public Dictionary<int, byte[]> Chunks = new Dictionary<int, byte[]>();
        }

        static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("Usage: TaasServer <port> <user> <password> [uploads folder]");
                return 1;
            }
            string folder = Path.GetFullPath(args.Length > 3 ? args[3] : Path.Combine(Path.GetTempPath(), "TaasServer-" + args[0]));
            using (new Server(int.Parse(args[0]), args[1], args[2], folder))
            {
                Console.WriteLine("TaasServer listening on http://127.0.0.1:" + args[0] + "/ for user " + args[1] + ", storing uploads in " + folder);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }

        /// <summary>Serves at http://127.0.0.1:port/ and stores each finished upload as folder/uuid/filename.</summary>
        public Server(int port, string user, string password, string folder)
        {
            this.user = user;
            this.password = password;
            this.folder = folder;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            NameValueCollection query = HttpUtility.ParseQueryString(request.Url.Query), form = HttpUtility.ParseQueryString(body);
            string path = request.Url.AbsolutePath.ToLowerInvariant(), reply;
            int status = 200;
            lock (this)
            {
                try
                {
                    Cookie cookie = request.Cookies[AuthCookie];
                    if (path == "/login/")
                    {
                        if (form["usr"] == user && form["pwd"] == password)
                        {
                            string token = Guid.NewGuid().ToString("N");
                            sessions.Add(token);
                            context.Response.SetCookie(new Cookie(AuthCookie, token, "/"));
                            reply = "{ \"result\": \"Ok\" }";
                        }
                        else
                        {
                            status = 401;
                            reply = "{ \"result\": \"Wrong user or password\" }";
                        }
                    }
                    else if ((cookie == null || !sessions.Contains(cookie.Value)) && !(path.StartsWith("/api/uploads/") && keys.ContainsValue(query["key"] ?? string.Empty)))
                    {
                        status = 401;
                        reply = "Not logged in";
                    }
                    else
                    {
                        status = Serve(path, query, form, body, out reply);
                    }
                }
                catch (Exception e)
                {
                    status = 400;
                    reply = e.Message;
                }
            }
            byte[] data = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        int Serve(string path, NameValueCollection query, NameValueCollection form, string body, out string reply)
        {
            string format = query["format"], id;
            switch (path)
            {
                case "/legal/":
                    reply = Format(format, "version", TermsVersion, "terms", Terms);
                    return 200;
                case "/legal/getagree/":
                    reply = Format(format, "version", agreedVersion);
                    return 200;
                case "/legal/setagree/":
                    if (int.Parse(query["version"]) != TermsVersion)
                    {
                        reply = Format(format, "result", "Unknown version");
                        return 400;
                    }
                    agreedVersion = query["agree"] == "yes" ? TermsVersion : 0;
                    reply = Format(format, "result", "Ok");
                    return 200;
                case "/upload/key/new/":
                    string key = Guid.NewGuid().ToString("N");
                    keys[query["name"]] = key;
                    reply = Format(null, "name", query["name"], "key", key);
                    return 200;
                case "/upload/key/get/":
                case "/autosupport/workspace/customer/":
                    if (form["req"] != "datalist")
                    {
                        reply = "Unknown request";
                        return 400;
                    }
                    reply = path == "/upload/key/get/"
                        ? "{ \"keys\": [" + string.Join(", ", keys.Select(k => Format(null, "name", k.Key, "key", k.Value))) + "] }"
                        : Format(null, "uploads", uploads.Count, "used", uploads.Values.Sum(u => u.Chunks.Values.Sum(c => (long)c.Length)));
                    return 200;
                case "/api/uploads/":
                    XmlElement manifest = Load(body)["UploadManifest"];
                    id = Guid.NewGuid().ToString("N");
                    uploads[id] = new Upload { FileName = Path.GetFileName(manifest["filename"].InnerText), Size = long.Parse(manifest["size"].InnerText) };
                    reply = "<?xml version=\"1.0\" encoding=\"utf-8\"?><UploadResponse><uuid>" + id + "</uuid></UploadResponse>";
                    return 200;
            }
            // A kill names its upload by tid among the name=value pairs that follow the site address.
            string kill = HttpUtility.ParseQueryString(path.TrimStart('/'))["tid"];
            if (kill != null && uploads.Remove(kill))
            {
                reply = "Ok";
                return 200;
            }
            Upload upload;
            id = path.StartsWith("/api/uploads/") ? path.Substring(13).TrimEnd('/') : string.Empty;
            if (query["method"] != "PUT" || !uploads.TryGetValue(id, out upload))
            {
                reply = "Not found";
                return 404;
            }
            XmlElement root = Load(body), chunk = root["UploadChunk"];
            if (chunk != null)
            {
                // Each chunk is checked against its hash and kept by its index until the final request.
                byte[] data = Convert.FromBase64String(chunk["data"].InnerText);
                string hash = BitConverter.ToString(SHA256.Create().ComputeHash(data)).Replace("-", string.Empty);
                if (chunk["verification"].GetAttribute("type") != "sha256" || !hash.Equals(chunk["verification"].InnerText, StringComparison.OrdinalIgnoreCase))
                {
                    reply = "Verification failed";
                    return 400;
                }
                upload.ChunkSize = int.Parse(chunk["ChunkSize"].InnerText);
                upload.Chunks[int.Parse(chunk.GetAttribute("index"))] = data;
                reply = "Ok";
                return 200;
            }
            if (root["UploadFinal"] == null)
            {
                reply = "Unknown request";
                return 400;
            }
            int count = upload.ChunkSize == 0 ? -1 : (int)((upload.Size - 1) / upload.ChunkSize) + 1;
            if (count < 0 || Enumerable.Range(0, count).Any(i => !upload.Chunks.ContainsKey(i)))
            {
                reply = "Waiting for chunks";
                return 202;
            }
            string file = Path.Combine(folder, id, upload.FileName);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (FileStream stream = File.Create(file))
            {
                for (int i = 0; i < count; i++)
                {
                    stream.Write(upload.Chunks[i], 0, upload.Chunks[i].Length);
                }
                if (stream.Length != upload.Size)
                {
                    reply = "Size mismatch";
                    return 400;
                }
            }
            Console.WriteLine("Stored " + file);
            reply = "Ok";
            return 200;
        }

        static XmlElement Load(string xml)
        {
            XmlDocument doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        /// <summary>Name/value pairs in the asked format: xml, html, text, or json otherwise.</summary>
        static string Format(string format, params object[] pairs)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                string name = (string)pairs[i], value = Convert.ToString(pairs[i + 1], CultureInfo.InvariantCulture);
                switch (format)
                {
                    case "xml": sb.Append("<" + name + ">" + SecurityElement.Escape(value) + "</" + name + ">"); break;
                    case "html": sb.Append("<p class=\"" + name + "\">" + SecurityElement.Escape(value) + "</p>"); break;
                    case "text": sb.Append(name + ": " + value + "\n"); break;
                    default: sb.Append((i == 0 ? string.Empty : ", ") + "\"" + name + "\": " + (pairs[i + 1] is string ? "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"" : value)); break;
                }
            }
            return format == "xml" ? "<?xml version=\"1.0\" encoding=\"utf-8\"?><response>" + sb + "</response>"
                : format == "html" ? "<html><body>" + sb + "</body></html>"
                : format == "text" ? sb.ToString() : "{ " + sb + " }";
        }
    }
}
