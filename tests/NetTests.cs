using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Host;
using TORLATIA.Net.CSGFNet;
using TORLATIA.Net.JsonBase;
using UnityEngine;
using Xunit;

public class NetTests : EngineTest
{
    static bool WaitFor(Func<bool> done, int ms = 5000)
    {
        for (int i = 0; i < ms / 20 && !done(); i++) Thread.Sleep(20);
        return done();
    }

    static NetManager Connect()
    {
        NetManager net = Singleton<NetManager>.Instance;
        net.lobbyHost = "127.0.0.1";
        net.Req_Connect();
        return net;
    }

    static GFNet Socket(NetManager net)
    {
        return (GFNet)typeof(NetManager).GetField("csock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(net);
    }

    class Handler : IGFNetEventHandler, IResponseHandler
    {
        public int closed;
        public Json reply;
        public void EventReceived(Json data) { }
        public Json RequestReceived(Json data) { return null; }
        public void ExceptionOccurred(Exception e) { }
        public void ConnectionClosed() { closed++; }
        public void ResponseReceived(Json result) { reply = result; }
    }

    static GFNet Client(Handler handler, int port = Lobby.BalancerPort)
    {
        GFNet net = GFNet.Create("127.0.0.1", port, GFNetType.CLS, handler, 3000, false, true, true);
        Json connected = null;
        JsonObject q = new JsonObject();
        q.Put("svcaId", "501");
        q.Put("priId", "device-" + port);
        net.Connect(q, r => connected = r);
        WaitFor(() => connected != null, 2000);
        return net;
    }

    [Fact]
    public void LobbyLoginFillsTheUserAndTheSameDeviceKeepsItsKey()
    {
        using Lobby lobby = new Lobby();
        NetManager net = Connect();
        Assert.True(WaitFor(() => net.GetUserKey() != null));
        Assert.Equal("100001", net.GetUserKey());
        Assert.Equal("survivor1", net.GetUserName());
        Assert.True(net.SocketCheck(0));
        Socket(net).Close();
        Assert.False(net.SocketCheck(0));
        Assert.True(WaitFor(() => lobby.Received.Contains('Q')));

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
        Thread.Sleep(500);
        Assert.Null(net.GetUserKey());
        Assert.Null(net.GetUserName());
        Assert.False(net.SocketCheck(0));
    }

    [Fact]
    public void RepliesAreReadThroughTheirResults()
    {
        NetManager net = Singleton<NetManager>.Instance;
        Json reply = Json.Parse("{\"success\":\"true\",\"results\":[{\"results\":{\"result\":{\"rank\":\"3\"}}},{\"results\":{}}]}");
        Assert.True(net.IsSuccess((JsonObject)reply));
        Assert.Equal(3, ((JsonObject)net.getResult(reply, 0)).GetInt("rank"));
        Assert.Null(net.getResult(reply, 1));
        Assert.Equal(2, net.getSize(reply));
        Assert.False(net.IsSuccess((JsonObject)Json.Parse("{}")));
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
            Assert.Equal(5, ((JsonObject)Singleton<NetManager>.Instance.getResult(handler.reply, 0)).GetInt("top"));
            net.SendEvent(call);
            Assert.True(WaitFor(() => lobby.Received.Contains('E')));
        }
        handler.reply = null;
        net.Request(new JsonObject(), handler);
        Assert.True(WaitFor(() => handler.reply != null));
        Assert.False(((JsonObject)handler.reply).GetBoolean("success"));
        Assert.Equal(-1, ((JsonObject)handler.reply).GetInt("resCode"));

        net.Close();
        Assert.False(net.IsRunning());
        Assert.True(WaitFor(() => handler.closed == 1));
        Thread.Sleep(1500);
        Assert.Equal(1, handler.closed);
        Assert.Throws<GFNetException>(() => net.Request(new JsonObject(), handler));
    }

    [Fact]
    public void ABalancerAnswerOverTheLimitFailsTheConnect()
    {
        using Lobby lobby = new Lobby();
        foreach (int size in new[] { 65536, 65537 })
        {
            TcpListener balancer = new TcpListener(IPAddress.Loopback, 0);
            balancer.Start();
            int port = ((IPEndPoint)balancer.LocalEndpoint).Port;
            new Thread(() =>
            {
                using TcpClient c = balancer.AcceptTcpClient();
                byte[] json = Encoding.UTF8.GetBytes(("{\"ipAddr\":\"127.0.0.1\",\"portNo\":\"" + lobby.RelayPort + "\"}").PadRight(size));
                c.GetStream().Write(Encoding.ASCII.GetBytes(size.ToString("X5")).Concat(json).ToArray());
                Thread.Sleep(500);
            }) { IsBackground = true }.Start();
            GFNet net = Client(new Handler(), port);
            Assert.Equal(size <= 65536, net.IsRunning());
            net.Close();
            balancer.Stop();
        }
    }
}
