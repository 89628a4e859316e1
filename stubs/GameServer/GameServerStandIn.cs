// Stand-in for the game's server: a small HTTP/1.1 server on 127.0.0.1, reached through
// http_proxy=http://127.0.0.1:2333, so requests come proxy-style (absolute URI in the request line).
// /gs answers the game commands, /es takes error reports, any other path is 404.
// A TcpListener is used because HttpListener takes other Host names only on a wildcard prefix,
// which listens on every interface instead of loopback only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class GameServerStandIn
    {
        /// <summary>userLogin's updateType: 0 no update, 1 update offered, 2 forced update.</summary>
        public int UpdateType;
        /// <summary>userLogin's picture: 1 shows the intro cartoon.</summary>
        public int Picture;
        /// <summary>Test-only: when true, aibeiPayFinish answers payResult "1". No HTTP or command-line path sets it.</summary>
        public bool PayAnswerPaid { get; set; }
        public int Port { get; private set; }
        /// <summary>One line per request served ("POST host/path cmd -> status"), as printed.</summary>
        public readonly System.Collections.Concurrent.ConcurrentQueue<string> Requests = new System.Collections.Concurrent.ConcurrentQueue<string>();

        private readonly Dictionary<string, string> uidByDevice = new Dictionary<string, string>();
        private long expireTime;
        private TcpListener listener;

        public void Start(int port)
        {
            // The paid time ran out three days before the start, so the expiry check stays in force.
            expireTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 3L * 24 * 3600 * 1000;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            TcpListener l = listener;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = l.AcceptTcpClient();
                        Task.Run(() => Serve(client));
                    }
                }
                catch (Exception) { }   // Stop() ends the accept loop.
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener?.Stop();
            listener = null;
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    string[] request = ReadLine(stream).Split(' ');
                    Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (string line = ReadLine(stream); line.Length > 0; line = ReadLine(stream))
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0)
                            headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                    string value;
                    byte[] body = new byte[headers.TryGetValue("Content-Length", out value) ? int.Parse(value) : 0];
                    for (int read = 0, n; read < body.Length; read += n)
                    {
                        if ((n = stream.Read(body, read, body.Length - read)) == 0)
                            throw new EndOfStreamException();
                    }
                    string host = headers.TryGetValue("Host", out value) ? value : "";
                    string path = request[1];
                    if (!path.StartsWith("/"))
                    {
                        Uri uri = new Uri(path);
                        host = uri.Authority;
                        path = uri.AbsolutePath;
                    }
                    path = path.Split('?')[0];

                    int status = path == "/es" ? 200 : 404;
                    string cmd = "", reply = "";
                    if (path == "/gs")
                        status = request[0] == "POST" ? Command(Encoding.UTF8.GetString(body), out cmd, out reply) : 400;
                    string served = request[0] + " " + host + path + " " + cmd + " -> " + status;
                    Console.WriteLine(served);
                    Requests.Enqueue(served);
                    byte[] bytes = Encoding.UTF8.GetBytes(reply);
                    string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : status == 404 ? " Not Found" : " Bad Request")
                        + "\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n";
                    stream.Write(Encoding.ASCII.GetBytes(head));
                    stream.Write(bytes);
                }
                catch (Exception e)
                {
                    Console.WriteLine("bad request: " + e.Message);
                }
            }
        }

        /// <summary>Works out the reply to one /gs envelope and returns the HTTP status.</summary>
        int Command(string json, out string cmd, out string reply)
        {
            cmd = reply = "";
            JObject param;
            try
            {
                JObject envelope = JObject.Parse(json);
                cmd = (string)envelope["cmd"] ?? "";
                string text = (string)envelope["param"];
                param = string.IsNullOrEmpty(text) ? new JObject() : JObject.Parse(text);
            }
            catch (Exception)
            {
                return 400;
            }
            // Only the named keys below are read, so '$' type metadata from the client's JSON writer is ignored.

            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            object result;
            switch (cmd)
            {
                case "userLogin":
                    string deviceId = (string)param["deviceId"] ?? "", pf = (string)param["pf"] ?? "", uid;
                    lock (uidByDevice)
                    {
                        if (!uidByDevice.TryGetValue(deviceId, out uid))
                            uidByDevice[deviceId] = uid = (100001 + uidByDevice.Count).ToString();
                    }
                    string site = "http://127.0.0.1:" + Port;
                    result = new
                    {
                        uid, updateType = UpdateType, updateUrl = site + "/update", qqGroup = "12345678", tieba = site + "/forum",
                        loginkv = 0, googleOpenPay = 1, picture = Picture, expireTime, currentTime = now, shareTime = -1,
                        payConfig = new[]
                        {
                            new { id = "1", dollar = "6", waresId = "w1", day = 30, type = "pay", pf },
                            new { id = "2", dollar = "18", waresId = "w2", day = -1, type = "pay", pf },
                            new { id = "3", dollar = "0", waresId = "w3", day = 1, type = "share", pf },
                        },
                    };
                    break;
                case "keepOnline":
                    result = new { currentTime = now, expireTime };
                    break;
                case "share":
                    // The reward is refused: the expiry stays in the past, and the share is used up.
                    result = new { currentTime = now, expireTime, shareTime = now };
                    break;
                case "aibeiPayReady":
                    cmd += " " + param["itemId"];
                    result = new { transId = Guid.NewGuid().ToString("N") };
                    break;
                case "aibeiPayFinish":
                    cmd += " " + param["transId"];
                    result = new { payResult = PayAnswerPaid ? "1" : "0", currentTime = now, expireTime };
                    break;
                default:
                    return 400;
            }
            reply = JObject.FromObject(result).ToString(Newtonsoft.Json.Formatting.None);
            return 200;
        }

        static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            for (int b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
            {
                if (b < 0)
                    throw new EndOfStreamException();
                if (b != '\r')
                    line.Append((char)b);
            }
            return line.ToString();
        }
    }
}
