// Stand-in for the GF lobby server, on loopback: a balancer (port 9651) that answers the
// length-framed JSON handshake with the relay's address, and a relay that speaks GFPacket with the
// flags NetManager uses (encrypted and zipped). It logs users in by device (priId), answers requests
// and keep-alives, and closes each connection after its reply.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TORLATIA.Net.CSGFNet;
using TORLATIA.Net.JsonBase;
using TORLATIA.Util;

namespace Host
{
    public sealed class Lobby : IDisposable
    {
        public const int BalancerPort = 9651;
        readonly TcpListener balancer, relay;
        readonly Dictionary<string, string[]> users = new Dictionary<string, string[]>();
        readonly System.Random rng = new System.Random();
        volatile bool running = true;

        public int RelayPort { get { return ((IPEndPoint)relay.LocalEndpoint).Port; } }

        /// <summary>The kinds of the packets the relay received, in order.</summary>
        public readonly List<char> Received = new List<char>();

        public Lobby(int port = BalancerPort)
        {
            balancer = new TcpListener(IPAddress.Loopback, port);
            relay = new TcpListener(IPAddress.Loopback, 0);
            balancer.Start();
            relay.Start();
            Listen(balancer, Balance);
            Listen(relay, Relay);
        }

        void Listen(TcpListener listener, Action<NetworkStream> serve)
        {
            new Thread(() =>
            {
                while (running)
                {
                    TcpClient client;
                    try { client = listener.AcceptTcpClient(); }
                    catch (SocketException) { return; }
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        using (client)
                        using (NetworkStream stream = client.GetStream())
                        {
                            client.ReceiveTimeout = 5000;
                            try { serve(stream); }
                            catch (Exception e) { Console.WriteLine("lobby: " + e.Message); }
                        }
                    });
                }
            }) { IsBackground = true }.Start();
        }

        void Balance(NetworkStream stream)
        {
            byte[] head = new byte[5];
            StrUtils.Read(stream, head);
            byte[] body = new byte[StrUtils.HexToLong(head)];
            StrUtils.Read(stream, body);
            Json.Parse(Encoding.UTF8.GetString(body));
            JsonObject answer = new JsonObject();
            answer.Put("ipAddr", "127.0.0.1");
            answer.Put("portNo", RelayPort);
            byte[] reply = Encoding.UTF8.GetBytes(answer.ToJsonString());
            StrUtils.Write(stream, StrUtils.ToHexBytes(reply.Length, 5));
            StrUtils.Write(stream, reply);
        }

        void Relay(NetworkStream stream)
        {
            GFPacket pkt = GFPacket.Receive(stream, 5000, this, true, false, true, true);
            lock (Received) Received.Add(pkt.GetPkind());
            switch (pkt.GetPkind())
            {
                case 'C':
                    long session = rng.Next(1, int.MaxValue);
                    JsonObject reply = new JsonObject();
                    reply.Put("resCode", 0);
                    reply.Put("result", Login((JsonObject)pkt.GetJsn(), session));
                    Send(stream, 'D', session, pkt, reply);
                    break;
                case 'R':
                    Send(stream, 'S', pkt.GetPser(), pkt, Answer((JsonObject)pkt.GetJsn()));
                    break;
                case 'H':
                    Send(stream, 'H', pkt.GetPser(), pkt, null);
                    break;
            }
        }

        static void Send(NetworkStream stream, char kind, long serial, GFPacket request, Json body)
        {
            new GFPacket(kind, serial, request.GetPser(), body, true, false, true, true).Send(stream, 5000);
        }

        JsonObject Login(JsonObject request, long session)
        {
            string[] user;
            lock (users)
            {
                string priId = request.GetString("priId");
                if (!users.TryGetValue(priId, out user))
                {
                    user = new[] { (100001 + users.Count).ToString(), "survivor" + (users.Count + 1) };
                    users[priId] = user;
                }
            }
            JsonObject entry = new JsonObject();
            entry.Put("userKey", user[0]);
            entry.Put("userId", user[1]);
            JsonArray list = new JsonArray();
            list.Add(entry);
            JsonObject env = new JsonObject();
            env.Put("webHost", "http://127.0.0.1");
            env.Put("webBase", "api");
            env.Put("appVer", "1.0");
            JsonObject result = new JsonObject();
            result.Put("users", list);
            result.Put("custKey", "C" + user[0]);
            result.Put("recKey", "R" + session.ToString("x8"));
            result.Put("stayMon", "M" + session.ToString("x8"));
            result.Put("stayLoginKey", session.ToString("x8"));
            result.Put("envVars", env);
            return result;
        }

        // Each request's params come back as its result.
        static JsonObject Answer(JsonObject request)
        {
            JsonArray results = new JsonArray();
            JsonArray requests = request.Get("requests") as JsonArray;
            for (int i = 0; requests != null && i < requests.Size(); i++)
            {
                JsonObject item = (JsonObject)requests.Get(i);
                JsonObject inner = new JsonObject();
                inner.Put("success", true);
                inner.Put("result", item.Get("params") ?? new JsonObject());
                JsonObject entry = new JsonObject();
                entry.Put("svcId", item.GetString("svcId"));
                entry.Put("funcId", item.GetString("funcId"));
                entry.Put("results", inner);
                results.Add(entry);
            }
            JsonObject reply = new JsonObject();
            reply.Put("success", true);
            reply.Put("resCode", 0);
            reply.Put("results", results);
            return reply;
        }

        public void Dispose()
        {
            running = false;
            balancer.Stop();
            relay.Stop();
        }
    }
}
