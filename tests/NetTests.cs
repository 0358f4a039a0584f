/*
 * Tests for the network client, run against an in-process Lobby host and small TCP listeners built
 * on loopback. The NetManager tests go through its singleton and read its private socket by
 * reflection. The GFNet tests create clients directly with a Handler that stores each callback, so
 * the test thread can poll its fields with WaitFor. Balancer serves framed JSON answers that name
 * a relay, one answer per accepted connection. Silent records each packet it is sent and never
 * replies. Two tests set private GFNet fields by reflection and reset them before finishing,
 * because the static one would otherwise carry into later tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Host;
using TORLATIA.Net.CSGFNet;
using TORLATIA.Net.JsonBase;
using TORLATIA.Util;
using UnityEngine;
using Xunit;

public class NetTests : EngineTest
{
    /// <summary>
    /// Polls every 20 ms, up to ms / 20 times (250 polls for the default 5000), then checks once
    /// more, so a condition that turns true during the last sleep still counts.
    /// </summary>
    static bool WaitFor(Func<bool> done, int ms = 5000)
    {
        for (int i = 0; i < ms / 20 && !done(); i++) Thread.Sleep(20);
        return done();
    }

    static NetManager Connect()
    {
        NetManager net = Singleton<NetManager>.Instance;
        // Pointing the singleton at loopback sends it to the in-process Lobby. Req_Connect is not
        // awaited here, so callers poll GetUserKey.
        net.lobbyHost = "127.0.0.1";
        net.Req_Connect();
        return net;
    }

    static GFNet Socket(NetManager net)
    {
        // Reads the private csock field so tests can close the live socket under the manager and
        // watch SocketCheck change.
        return (GFNet)typeof(NetManager).GetField("csock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(net);
    }

    /// <summary>
    /// Records callbacks from the client's own threads. closed counts ConnectionClosed calls, so a
    /// test can check that it fires exactly once.
    /// </summary>
    class Handler : IGFNetEventHandler, IResponseHandler
    {
        public int closed, connects;
        public Json reply, connected;
        public Exception error;
        public void EventReceived(Json data) { }
        public Json RequestReceived(Json data) { return null; }
        public void ExceptionOccurred(Exception e) { error = e; }
        public void ConnectionClosed() { closed++; }
        public void ResponseReceived(Json result) { reply = result; }
    }

    static GFNet Client(Handler handler, int port = Lobby.BalancerPort, string host = "127.0.0.1")
    {
        // By default the client connects to the Lobby's balancer port. Tests pass their own port
        // to route it through a hand-built balancer.
        GFNet net = GFNet.Create(host, port, GFNetType.CLS, handler, 3000, false, true, true);
        Connect(net, handler);
        return net;
    }

    /// <summary>Connects and waits for the connect handler's one call.</summary>
    static void Connect(GFNet net, Handler handler)
    {
        // Resetting the count first means it reflects only this attempt, which a reconnect on the
        // same handler relies on.
        handler.connects = 0;
        JsonObject q = new JsonObject();
        q.Put("svcaId", "501");
        // The device id is built from the client's GetSvrport value.
        q.Put("priId", "device-" + net.GetSvrport());
        net.Connect(q, r => { handler.connected = r; handler.connects++; });
        WaitFor(() => handler.connects > 0, 2000);
    }

    /// <summary>
    /// Listeners here bind to port 0, so the OS picks a free port. This reads back the port it
    /// chose.
    /// </summary>
    static int Port(TcpListener listener) { return ((IPEndPoint)listener.LocalEndpoint).Port; }

    /// <summary>
    /// Produces a relay address object with the port as a string, e.g. ("::1", 5000) gives
    /// {"ipAddr":"::1","portNo":"5000"}.
    /// </summary>
    static string RelayAt(string ip, int port) { return "{\"ipAddr\":\"" + ip + "\",\"portNo\":\"" + port + "\"}"; }

    /// <summary>A balancer that answers its callers in turn, each answer split inside its JSON when asked.</summary>
    static int Balancer(IPAddress ip, bool split, params string[] answers)
    {
        TcpListener balancer = new TcpListener(ip, 0);
        balancer.Start();
        new Thread(() =>
        {
            try
            {
                foreach (string answer in answers)
                {
                    using TcpClient c = balancer.AcceptTcpClient();
                    byte[] json = Encoding.UTF8.GetBytes(answer);
                    // Each frame is a five-digit uppercase hex length of the UTF-8 JSON, followed
                    // by the JSON. A 65536-byte answer gets the header "10000", and 65537 gets
                    // "10001".
                    byte[] frame = Encoding.ASCII.GetBytes(json.Length.ToString("X5")).Concat(json).ToArray();
                    // When split, the first write holds the 5-byte header plus 5 JSON bytes. The
                    // rest follows 200 ms later, so the reader must wait for the whole frame.
                    int first = split ? 10 : frame.Length;
                    c.GetStream().Write(frame, 0, first);
                    Thread.Sleep(200);
                    c.GetStream().Write(frame, first, frame.Length - first);
                    // The connection stays open 500 ms before it is disposed at the end of the
                    // iteration, and only then is the next caller accepted.
                    Thread.Sleep(500);
                }
            }
            catch (Exception) { }
            // Reached after the last answer, or after an error that the empty catch swallowed.
            // Either way the port stops accepting.
            balancer.Stop();
        }) { IsBackground = true }.Start();
        return Port(balancer);
    }

    /// <summary>A relay that keeps each caller's packet kind and body as sent, and closes without a reply.</summary>
    static TcpListener Silent(IPAddress ip, List<string> seen)
    {
        TcpListener relay = new TcpListener(ip, 0);
        relay.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    using TcpClient c = relay.AcceptTcpClient();
                    // The fixed header is 38 bytes. Its five hex digits at offset 33 give the body
                    // length, which matches the layout PacketTests checks.
                    byte[] head = new byte[38];
                    StrUtils.Read(c.GetStream(), head);
                    byte[] body = new byte[StrUtils.HexToLong(head, 33, 5)];
                    StrUtils.Read(c.GetStream(), body);
                    // Each entry is the packet-kind character followed by the raw body. The loop
                    // ends only when the listener is stopped and AcceptTcpClient throws.
                    lock (seen) seen.Add((char)head[0] + Encoding.UTF8.GetString(body));
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
        return relay;
    }

    [Fact]
    public void LobbyLoginFillsTheUserAndTheSameDeviceKeepsItsKey()
    {
        using Lobby lobby = new Lobby();
        NetManager net = Connect();
        Assert.True(WaitFor(() => net.GetUserKey() != null));
        // A login through the Lobby fills in this user key and name.
        Assert.Equal("100001", net.GetUserKey());
        Assert.Equal("survivor1", net.GetUserName());
        Assert.True(net.SocketCheck(0));
        // Closing the socket directly must turn SocketCheck false and make the client send a 'Q'
        // packet that the Lobby records.
        Socket(net).Close();
        Assert.False(net.SocketCheck(0));
        Assert.True(WaitFor(() => lobby.Received.Contains('Q')));

        // The second Connect runs after Engine.Reset. Because the device is the same, it must
        // receive the same key, 100001.
        Engine.Reset();
        NetManager again = Connect();
        Assert.True(WaitFor(() => again.GetUserKey() != null));
        Assert.Equal("100001", again.GetUserKey());
        Socket(again).Close();
    }

    [Fact]
    public void WithoutAServerTheConnectReturnsAndFillsNothing()
    {
        NetManager net = Connect();
        // With no Lobby running, nothing answers. After half a second the manager still has no
        // user and no live socket.
        Thread.Sleep(500);
        Assert.Null(net.GetUserKey());
        Assert.Null(net.GetUserName());
        Assert.False(net.SocketCheck(0));
    }

    [Fact]
    public void RepliesAreReadThroughTheirResults()
    {
        NetManager net = Singleton<NetManager>.Instance;
        // getResult reads results[i].results.result. Entry 1 has an empty results object, so it
        // yields null.
        Json reply = Json.Parse("{\"success\":\"true\",\"results\":[{\"results\":{\"result\":{\"rank\":\"3\"}}},{\"results\":{}}]}");
        Assert.True(net.IsSuccess((JsonObject)reply));
        Assert.Equal(3, ((JsonObject)net.getResult(reply, 0)).GetInt("rank"));
        Assert.Null(net.getResult(reply, 1));
        Assert.Equal(2, net.getSize(reply));
        Assert.False(net.IsSuccess((JsonObject)Json.Parse("{}")));
        // Only two entries exist, so index 2 throws instead of returning null.
        Assert.Throws<ArgumentOutOfRangeException>(() => net.getResult(reply, 2));
    }

    [Fact]
    public void RequestsGetTheRelaysReplyOrTheErrorReplyAndCloseSaysGoodbyeOnce()
    {
        Handler handler = new Handler();
        GFNet net;
        using (Lobby lobby = new Lobby())
        {
            net = Client(handler);
            Assert.True(net.IsRunning());
            JsonObject call = (JsonObject)Json.Parse("{\"requests\":[{\"svcId\":\"RNK\",\"funcId\":\"Get\",\"params\":{\"top\":\"5\"}}]}");
            net.Request(call, handler);
            Assert.True(WaitFor(() => handler.reply != null));
            Assert.True(((JsonObject)handler.reply).GetBoolean("success"));
            // The first result's top comes back as 5, the value given in the request params.
            Assert.Equal(5, ((JsonObject)Singleton<NetManager>.Instance.getResult(handler.reply, 0)).GetInt("top"));
            net.SendEvent(call);
            Assert.True(WaitFor(() => lobby.Received.Contains('E')));
        }
        // Once the Lobby is disposed, a request on the same client still gets a reply. It is an
        // error reply with success false and resCode -1.
        handler.reply = null;
        net.Request(new JsonObject(), handler);
        Assert.True(WaitFor(() => handler.reply != null));
        Assert.False(((JsonObject)handler.reply).GetBoolean("success"));
        Assert.Equal(-1, ((JsonObject)handler.reply).GetInt("resCode"));

        net.Close();
        Assert.False(net.IsRunning());
        Assert.True(WaitFor(() => handler.closed == 1));
        // Waiting another 1.5 s checks that ConnectionClosed is not raised a second time after
        // Close.
        Thread.Sleep(1500);
        Assert.Equal(1, handler.closed);
        // After Close, any request throws GFNetException.
        Assert.Throws<GFNetException>(() => net.Request(new JsonObject(), handler));
    }

    [Fact]
    public void TheBalancerAnswerIsReadWholeAndOneOverTheLimitFailsTheConnect()
    {
        using Lobby lobby = new Lobby();
        foreach (int size in new[] { 65536, 65537 })
        {
            Handler handler = new Handler();
            // PadRight adds spaces after the JSON, so the answer stays parseable while reaching
            // exactly 65536 or 65537 bytes. The split write also tests reassembly.
            GFNet net = Client(handler, Balancer(IPAddress.Loopback, true, RelayAt("127.0.0.1", lobby.RelayPort).PadRight(size)));
            Assert.Equal(size <= 65536, net.IsRunning());
            // A failed connect hands its handler the error reply.
            if (size <= 65536) Assert.NotNull(((JsonObject)handler.connected).Get("users"));
            else Assert.Equal(-1, ((JsonObject)handler.connected).GetInt("resCode"));
            net.Close();
        }
    }

    [Fact]
    public void AnIPv6NetAsksItsBalancerAndRelayOverIPv6()
    {
        // isIPv6 is static, so setting it affects every GFNet. The finally block turns it back
        // off.
        FieldInfo ipv6 = typeof(GFNet).GetField("isIPv6", BindingFlags.NonPublic | BindingFlags.Static);
        List<string> seen = new List<string>();
        TcpListener relay = Silent(IPAddress.IPv6Loopback, seen);
        ipv6.SetValue(null, true);
        try
        {
            GFNet net = Client(new Handler(), Balancer(IPAddress.IPv6Loopback, false, RelayAt("::1", Port(relay))), "::1");
            Assert.True(net.IsRunning());
            Assert.True(WaitFor(() => seen.Count == 1));
            // The only packet the relay sees is a 'C' packet over IPv6, so both the balancer
            // request and the relay connection used ::1.
            Assert.Equal('C', seen[0][0]);
            net.Close();
        }
        finally
        {
            ipv6.SetValue(null, false);
            relay.Stop();
        }
    }

    [Fact]
    public void AReconnectWithoutAReplyGetsNoResultAndEncryptionCanBeSwitchedOff()
    {
        using Lobby lobby = new Lobby();
        List<string> seen = new List<string>();
        TcpListener silent = Silent(IPAddress.Loopback, seen);
        Handler handler = new Handler();
        // The balancer answers two callers in order: first the Lobby's relay, then the silent one.
        // The reconnect below therefore lands on the listener that never replies.
        GFNet net = Client(handler, Balancer(IPAddress.Loopback, false, RelayAt("127.0.0.1", lobby.RelayPort), RelayAt("127.0.0.1", Port(silent))));
        Assert.NotNull(((JsonObject)handler.connected).Get("users"));
        net.Close();

        Connect(net, handler);
        // With no reply, the connect callback still runs once, gets null, and the net stays
        // running.
        Assert.Equal(1, handler.connects);
        Assert.Null(handler.connected);
        Assert.True(net.IsRunning());
        net.SetEncryption(false);
        net.Request(Json.Parse("{\"requests\":[]}"), handler);
        Assert.True(WaitFor(() => seen.Count == 2));
        // seen[0] is the reconnect's 'C' packet. With encryption off, the request body is wrapped
        // only under zipStr, the key PacketTests expects for zip without encryption.
        Assert.StartsWith("R{\"zipStr\"", seen[1]);
        net.Close();
        silent.Stop();
    }

    [Fact]
    public void APausedNetKeepsItsConnection()
    {
        using Lobby lobby = new Lobby();
        Handler handler = new Handler();
        GFNet net = Client(handler);
        FieldInfo suspended = typeof(GFNet).GetField("isSuspended", BindingFlags.NonPublic | BindingFlags.Instance);
        // The client is held suspended for 2.5 s and must keep its connection without reporting an
        // exception. The flag is cleared before Close so that Close runs unsuspended.
        suspended.SetValue(net, true);
        Thread.Sleep(2500);
        Assert.True(net.IsRunning());
        Assert.Null(handler.error);
        suspended.SetValue(net, false);
        net.Close();
        Assert.True(WaitFor(() => handler.closed == 1));
    }
}
