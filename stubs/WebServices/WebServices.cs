// Stands in for the web services that Common's clients talk to and that are not here: the central
// server (update.php commands and its server lists, ServerCentral, ServerCentralClient, PortalQuery,
// PortalJoinControl), the WAN-IP lookup (WhatIsMyIP, IPHelpForm), the port forward checker
// (PortCheck), the ad server (AdManager) and any plain web page (HttpWebRequestEx).
// An HttpListener on 127.0.0.1; start: mono WebServices.exe PORT [name=/path ...].
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;

namespace WebServices
{
    public class WebServices : IDisposable
    {
        /// <summary>What the central server holds for one registered server.</summary>
        public class Server
        {
            public string Code, OperatorName, ServerName, Product, Password, Language, Certificate;
            public int Max, Users, Logins, Up, Down, KeepAlives;
            public DateTime UpSince, LastActive;
        }

        public readonly Dictionary<string, string> Paths = new Dictionary<string, string>
        {
            { "update", "/update.php" }, { "servers", "/servers.php" }, { "portal", "/portal.php" }, { "ip", "/ip.php" },
            { "portcheck", "/portcheck.php" }, { "ad", "/ad.php" }, { "adimage", "/ad.png" }
        };
        public readonly Dictionary<string, Server> Servers = new Dictionary<string, Server>();
        public string BaseUrl { get; private set; }
        private readonly HttpListener listener = new HttpListener();

        public WebServices(int port, params string[] paths)
        {
            foreach (string p in paths)
                Paths[p.Substring(0, p.IndexOf('='))] = p.Substring(p.IndexOf('=') + 1);
            BaseUrl = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            using (WebServices services = new WebServices(int.Parse(args[0]), args.Skip(1).ToArray()))
            {
                foreach (KeyValuePair<string, string> path in services.Paths)
                    Console.WriteLine("{0}: {1}{2}", path.Key, services.BaseUrl, path.Value);
                Console.WriteLine("Press Enter to stop.");
                Console.ReadLine();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Listen()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(c => Answer((HttpListenerContext)c), context);
                }
            }
            catch (Exception) { } // the listener was closed
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = Paths.FirstOrDefault(p => p.Value == request.Url.AbsolutePath).Key;
            string baseUrl = request.Url.GetLeftPart(UriPartial.Authority);
            byte[] body;
            lock (Servers)
            {
                if (path == "update") body = Text(Update(request.QueryString["cmd"], request));
                else if (path == "servers") body = Text(ListServers());
                else if (path == "portal") body = Text(ListPortal());
                else if (path == "ip") body = Text(request.RemoteEndPoint.Address.ToString());
                else if (path == "portcheck") body = Text(CheckPort(request.QueryString["ip"], request.QueryString["port"], request.QueryString["ttl"]));
                else if (path == "ad") body = Text(Ad(request.QueryString["product"], request.QueryString["language"], baseUrl));
                else if (path == "adimage") body = AdImage();
                else body = null;
            }
            context.Response.StatusCode = body == null ? 404 : 200;
            context.Response.KeepAlive = false;
            if (body != null)
            {
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            context.Response.Close();
        }

        private static byte[] Text(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// connect registers (or re-registers) a server and counts the login; a connect with a
        /// certificate is answered UNCERTIFIED, as nobody is certified here. updateusers counts the
        /// rises and drops of the user count; keepalive answers the rating (the keep-alives
        /// received) with the logins, rises and drops; kill removes the server.
        /// </summary>
        private string Update(string command, HttpListenerRequest request)
        {
            string code = request.QueryString["code"] ?? "";
            Server server;
            Servers.TryGetValue(code, out server);
            if (command == "connect")
            {
                if (server == null) Servers[code] = server = new Server { Code = code, UpSince = DateTime.Now };
                server.ServerName = request.QueryString["sname"];
                server.OperatorName = request.QueryString["oname"];
                server.Product = request.QueryString["product"];
                server.Password = request.QueryString["passwd"];
                server.Language = request.QueryString["lang"];
                server.Certificate = request.QueryString["cert"];
                int.TryParse(request.QueryString["max"], out server.Max);
                server.Logins++;
                server.LastActive = DateTime.Now;
                return server.Certificate == null ? "OK" : "UNCERTIFIED";
            }
            if (server == null) return "ERROR: unknown server";
            server.LastActive = DateTime.Now;
            if (command == "updateusers")
            {
                int users;
                int.TryParse(request.QueryString["count"], out users);
                if (users > server.Users) server.Up++;
                if (users < server.Users) server.Down++;
                server.Users = users;
                return "OK";
            }
            if (command == "keepalive")
            {
                server.KeepAlives++;
                return string.Format("RATING:{0}\\r\\nLOGINS:{1}\\r\\nUP:{2}\\r\\nDOWN:{3}", server.KeepAlives, server.Logins, server.Up, server.Down);
            }
            if (command == "kill")
            {
                Servers.Remove(code);
                return "OK";
            }
            return "ERROR: unknown command";
        }

        private static string Element(string name, object value)
        {
            return "<" + name + ">" + SecurityElement.Escape(Convert.ToString(value)) + "</" + name + ">";
        }

        private string ListServers()
        {
            StringBuilder xml = new StringBuilder("<servers>");
            foreach (Server s in Servers.Values)
                xml.Append("<server>" + Element("code", s.Code) + Element("sname", s.ServerName) + Element("oname", s.OperatorName)
                    + Element("product", s.Product) + Element("usersmax", s.Max) + Element("userscurrent", s.Users)
                    + Element("password", s.Password) + Element("language", s.Language) + Element("rating", s.KeepAlives)
                    + Element("upsince", s.UpSince.ToString("s")) + Element("lastactive", s.LastActive.ToString("s"))
                    + Element("lastactiveseconds", (int)(DateTime.Now - s.LastActive).TotalSeconds) + "</server>");
            return xml.Append("</servers>").ToString();
        }

        private string ListPortal()
        {
            StringBuilder xml = new StringBuilder("<portal>");
            foreach (Server s in Servers.Values)
                xml.Append("<server>" + Element("app", s.Product) + Element("servercode", s.Code)
                    + Element("uptime", (int)(DateTime.Now - s.UpSince).TotalSeconds)
                    + Element("lastseen", (int)(DateTime.Now - s.LastActive).TotalSeconds) + "</server>");
            return xml.Append("</portal>").ToString();
        }

        /// <summary>Tries a TCP connection to ip:port for at most ttl seconds.</summary>
        private static string CheckPort(string ip, string port, string ttl)
        {
            int seconds;
            if (!int.TryParse(ttl, out seconds)) seconds = 15;
            try
            {
                using (TcpClient client = new TcpClient())
                    if (client.ConnectAsync(IPAddress.Parse(ip), int.Parse(port)).Wait(seconds * 1000))
                        return "OK";
                return "ERROR: no answer from " + ip + ":" + port + " within " + seconds + " s";
            }
            catch (Exception e)
            {
                return "ERROR: " + (e.InnerException ?? e).Message;
            }
        }

        /// <summary>One ad per product and language: code, text, link and image URL.</summary>
        private string Ad(string product, string language, string baseUrl)
        {
            return string.Join("\\r\\n", product + "-" + language, "Try " + product + " (" + language + ")",
                baseUrl + "/" + product, baseUrl + Paths["adimage"]);
        }

        private static byte[] AdImage()
        {
            using (Bitmap bitmap = new Bitmap(120, 60))
            using (MemoryStream stream = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(Color.SteelBlue);
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
