using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Text;
using TORLATIA.Util;
using TORLATIA.Net.JsonBase;

namespace TORLATIA.Net.CSGFNet
{
  /// <summary>
  /// This class describes the gf network.
  /// </summary>
  public abstract class GFNet
  {
    /// <summary>
    /// The array represents the array of requests to be accumulated in the buffer
    /// </summary>
    internal static readonly String[][] GFS_REQ_APNDR = { new String[] { "USR", "LoginUpdt" }, new String[] { "NETG", "JoinChannel" } };

    /// <summary>
    /// The array represents the array of requests to be removed from the buffer
    /// </summary>
    internal static readonly String[][] GFS_REQ_RMVR = { new String[] { "USR", "LogoutUpdt" }, new String[] { "NETG", "LeaveChannel" } };

    /// <summary>
    /// proto : The key value representing the boolean protocol check of the internal protocol
    /// </summary>
    internal static readonly String GFS_INT_PROTO = "proto";

    /// <summary>
    /// proto : The key value representing the user key of the internal protocol
    /// </summary>
    internal static readonly String GFS_INT_UKEY = "userKey";

    /// <summary>
    /// proto : The key value representing the customer key of the internal protocol
    /// </summary>
    internal static readonly String GFS_INT_CKEY = "custKey";

    /// <summary>
    /// The Json key value of the internal protocol that represents the command
    /// </summary>
    internal static readonly String GFS_JSN_CMD = "command";

    /// <summary>
    /// Reconnects the Json key value of the internal protocol that indicates the command
    /// </summary>
    internal static readonly String GFS_CMD_RECONN = "reconnect";

    /// <summary>
    /// The Json key value of the internal protocol that represents the userInfo command
    /// </summary>
    internal static readonly String GFS_CMD_USERINFO = "userInfo";

    /// <summary>
    /// Json field name : addr
    /// </summary>
    internal static readonly String GFS_JSN_ADDR = "addr";
    /// <summary>
    /// Json field name : port
    /// </summary>
    internal static readonly String GFS_JSN_PORT = "port";

    /// <summary>
    /// The Json key value for the serial number of the request
    /// </summary>
    internal static readonly String GFS_JSN_REQNO = "reqno";

    /// <summary>
    /// The Json key value representing the service id of the service
    /// </summary>
    internal static readonly String GFS_JSN_SVCID = "svcid";

    /// <summary>
    /// The Json key value representing the function id of the service
    /// </summary>
    internal static readonly String GFS_JSN_FUNCID = "funcid";

    /// <summary>
    /// Json key value representing service parameters
    /// </summary>
    internal static readonly String GFS_JSN_PARAMS = "params";

    /// <summary>
    /// The Json key value representing the list of requests
    /// </summary>
    internal static readonly String GFS_JSN_REQS = "requests";

    /// <summary>
    /// The Json key value representing the results of the service
    /// </summary>
    internal static readonly String GFS_JSN_RESS = "results";

    /// <summary>
    /// The Json key value representing the list of events
    /// </summary>
    internal static readonly String GFS_JSN_EVTS = "events";

    /// <summary>
    /// The Json key value representing the success of the service or the notification
    /// </summary>
    internal static readonly String GFS_JSN_SUCC = "success";

    /// <summary>
    /// The default character set of the gf network is UTF-8
    /// </summary>
    internal static readonly Encoding NETCHARSET = Encoding.UTF8;

    /// <summary>
    /// Maximum size of network packet.
    /// </summary>
    internal static readonly int MAXPKTSZ = 65536;

    /// <summary>
    /// Network error check time interval.
    /// </summary>
    internal static readonly int CHECKTM = 10000;

    /// <summary>
    /// The error returned in the event of a timeout.
    /// </summary>
    internal static readonly Json errRes;

    /// <summary>
    /// The class name of the network.
    /// </summary>
    private static String clsname;

    /// <summary>
    /// The last message sequence number sent.
    /// </summary>
    internal long msgseq;

    /// <summary>
    /// The network address of the server.
    /// </summary>
    internal String svraddr;

    /// <summary>
    /// The network port of the server.
    /// </summary>
    internal int svrport;

    /// <summary>
    /// The network address of the relay.
    /// </summary>
    internal String raddr;

    /// <summary>
    /// Event right side storage location.
    /// Operates the related interface when an event occurs.
    /// </summary>
    internal IGFNetEventHandler evtHdr;

    /// <summary>
    /// A bit that represents whether the thread is running.
    /// </summary>
    internal bool brunning;

    /// <summary>
    /// Send packet.
    /// Save it to process timeouts.
    /// </summary>
    internal GFPacket reqspkt;

    /// <summary>
    /// Receive packet.
    /// </summary>
    internal GFPacket resppkt;

    /// <summary>
    /// The type of network to be created, in case of disconnect or event handling connections interact.
    /// </summary>
    internal GFNetType stype;

    /// <summary>
    /// A connection request information object internally to manage.
    /// Save it to reconnect.
    /// </summary>
    internal Json conreq;

    /// <summary>
    /// Keep alive monitor key.
    /// </summary>
    internal String stayMon;

    /// <summary>
    /// Keep-alive primary key provided by the server.
    /// </summary>
    internal String stayKey;

    /// <summary>
    /// Keep-alive 2g primary key provided by the server.
    /// </summary>
    internal String s2StayKey;

    /// <summary>
    /// The service id of the connection request.
    /// </summary>
    internal String svcaId;

    /// <summary>
    /// Last check time. It is used to determine whether it is disconnected or not.
    /// </summary>
    internal long lastCheck;

    /// <summary>
    /// Thread running to inspect the network.
    /// Send a keep-alive packet in intervals. When two keep-alive packets are sent and no response is received, the internal flag is deleted, and the internal user can determine the disconnection through the flag, At this time, the packet is sent according to the situation, and no error that is disconnected is generated.
    /// </summary>
    private Checker checker;

    /// <summary>
    /// Whether test mode is
    /// </summary>
    internal bool isDebug;

    /// <summary>
    /// Whether the channel is disconnected is informed.
    /// This is to be called only once.
    /// </summary>
    internal bool isInformed;

    /// <summary>
    /// Encryption Whether
    /// </summary>
    internal bool isEnc;

    /// <summary>
    /// compression
    /// </summary>
    internal bool isZip;

    /// <summary>
    /// Encryption and compression
    /// </summary>
    internal bool isEncZip;

    /// <summary>
    /// Network pause
    /// </summary>
    internal bool isSuspended;

    /// <summary>
    /// Close the instance when the network is disconnected.
    /// It is intentionally disconnected, and in this case it is not informed of the danger.
    /// </summary>
    private bool interrupted;

    /// <summary>
    /// Number of received resends.
    /// </summary>
    internal int resendrcnt;

    /// <summary>
    /// Number of sent resends.
    /// </summary>
    internal int resendscnt;

    /// <summary>
    /// Number of reconnections.
    /// Compared with the retry limit of the user, if exceeded, the reconnection will not be performed.
    /// </summary>
    internal int reconcnt;

    /// <summary>
    /// A protocol for reusing in some cases if a safe request is in a buffer.
    /// </summary>
    internal LinkedList<Json> reqsave = new LinkedList<Json>();

    /// <summary>
    /// Response waiting time for a request. (ms)
    /// </summary>
    internal int timeout = 20000;

    /// <summary>
    /// The network port of the relay server.
    /// </summary>
    internal int rport = -1;

    /// <summary>
    /// Variables responding to internal protocol calls.
    /// </summary>
    internal Hashtable variables = new Hashtable();

    /// <summary>
    /// Request Task List.
    /// Timeouts determine whether to create an error response.
    /// </summary>
    internal LinkedList<ReqItem> reqs = new LinkedList<ReqItem>();

    /// <summary>
    /// A lock is used when issuing a sequence number.
    /// </summary>
    internal Object seqlock = new Object();

    /// <summary>
    /// Whether the server IP address is IPv6
    /// </summary>
    internal static bool isIPv6 = false;
	
    /// <summary>
    /// Builds the shared error reply once, so every timed-out request hands its handler the same
    /// object. Handlers must not modify it, because any change would be seen by all later timeouts.
    /// </summary>
    static GFNet()
    {
      JsonObject ej = new JsonObject();
      ej.Put(GFS_JSN_SUCC, false);
      ej.Put("resCode", -1);
      ej.Put("resMsg", "request timedout.");
      ej.Put(GFS_JSN_RESS, new JsonArray());
      errRes = ej;
      clsname = MethodBase.GetCurrentMethod().DeclaringType.Name;
    }

    protected GFNet()
    {

    }

    /// <summary>
    /// Notify the user of the closed channel.
    /// </summary>
    internal void InformClosed()
    {
      lock (this)
      {
        if (!isInformed && !isSuspended)
        {
          isInformed = true;
          (new CloseThread(this)).Start();
        }
      }
    }

    /// <summary>
    /// Resets network variables. (reconnect).
    /// </summary>
    internal void Initialize()
    {
      lock (this)
      {
        if (brunning)
        {
          ClosePrivate();
        }
        msgseq = 0;
        raddr = null;
        rport = -1;
        brunning = false;
        reqspkt = null;
        resppkt = null;
        // A fresh list is swapped in, so the handlers of pending requests from the old connection
        // are dropped and never called, not even with the timeout error.
        reqs = new LinkedList<ReqItem>();
        stayMon = null;
        stayKey = null;
        s2StayKey = null;
        lastCheck = 0;
        // Only the reference is dropped here, without Terminate. An old Checker stops once it sees
        // brunning as false.
        checker = null;
        isInformed = false;
        reconcnt = 0;
      }
    }

    public override String ToString()
    {
      return clsname;
    }

    /// <summary>
    /// Packet sends.
    /// To manage that it is sent in exclusion.
    /// Keep-Alive message should be sent in the thread that receives.
    /// </summary>
    /// <param name="data">Packet</param>
    internal virtual void SendInternal(GFPacket data)
    {
      SendPrivate(data);
    }

    /// <summary>
    /// The keep-alive time.
    /// </summary>
    /// <returns>Interval, ms</returns>
    internal virtual int GetCheckTime()
    {
      return CHECKTM;
    }

    /// <summary>
    /// Returns the session key in the case of TCP (UDP, ZMQ), otherwise 0.
    /// </summary>
    /// <returns>session key or 0</returns>
    internal virtual long GetSessionKey()
    {
      return 0;
    }

    /// <summary>
    /// Creates an instance of a network connection object.
    /// </summary>
    /// <param name="addr">Address of the server</param>
    /// <param name="port">Port of the server</param>
    /// <param name="type">Type of the network</param>
    /// <param name="evtHdr">Event instance (handler)</param>
    /// <param name="timeout">timeout for a request. (ms)</param>
    /// <returns>GFNet instance with connected to socket</returns>
    /// <see cref="TORLATIA.Net.CSGFNet.GFNet.Connect"/>
    /// <see cref="TORLATIA.Net.CSGFNet.IGFNetEventHandler"/>
    public static GFNet Create(String addr, int port, GFNetType type, IGFNetEventHandler evtHdr, int timeout)
    {
      return Create(addr, port, type, evtHdr, timeout, false);
    }

    /// <summary>
    /// Creates an instance of a network connection object.
    /// </summary>
    /// <param name="addr">Address of the server</param>
    /// <param name="port">Port of the server</param>
    /// <param name="type">Type of the network</param>
    /// <param name="evtHdr">Event instance (handler)</param>
    /// <param name="timeout">timeout for a request. (ms)</param>
    /// <param name="isDebug">If true is used test mode. The Event instance (EventReceived) has values in the results field. (For debugging)</param>
    /// <returns>GFNet instance with connected to socket</returns>
    /// <see cref="TORLATIA.Net.CSGFNet.GFNet.Connect"/>
    /// <see cref="TORLATIA.Net.CSGFNet.IGFNetEventHandler"/>
    public static GFNet Create(String addr, int port, GFNetType type, IGFNetEventHandler evtHdr, int timeout, bool isDebug)
    {
      return Create(addr, port, type, evtHdr, timeout, isDebug, false, false);
    }

    /// <summary>
    /// Creates an instance of a network connection object.
    /// </summary>
    /// <param name="addr">Address of the server</param>
    /// <param name="port">Port of the server</param>
    /// <param name="type">Type of the network</param>
    /// <param name="evtHdr">Event instance (handler)</param>
    /// <param name="timeout">timeout for a request. (ms)</param>
    /// <param name="isDebug">If true is used test mode. The Event instance (EventReceived) has values in the results field. (For debugging)</param>
    /// <param name="isEnc">Indicates whether the packet is to be encrypted.</param>
    /// <param name="isZip">Indicates whether the packet is to be compressed.</param>
    /// <returns>GFNet instance with connected to socket</returns>
    /// <see cref="TORLATIA.Net.CSGFNet.GFNet.Connect"/>
    /// <see cref="TORLATIA.Net.CSGFNet.IGFNetEventHandler"/>
    /// <seealso cref="TORLATIA.Net.CSGFNet.GFPacket.GeneratePacket(String, int, Json)"/>
    /// <seealso cref="TORLATIA.Net.CSGFNet.GFPacket.GetJsn"/>
    public static GFNet Create(String addr, int port, GFNetType type, IGFNetEventHandler evtHdr, int timeout, bool isDebug, bool isEnc, bool isZip)
    {
      GFNet net = type.Instantiate();
      net.stype = type;
      net.SetParams(addr, port, evtHdr, timeout, isEnc);
      net.isDebug = isDebug;
      net.isEnc = isEnc;
      net.isZip = isZip;
      net.isEncZip = isEnc && isZip;
      return net;
    }

    /// <summary>
    /// determine whether IPv6 is enabled on the network interface
    /// </summary>
    /// <param name="interface">Network interface</param>
    /// <returns>true if IPv6 is enabled</returns>
    public static Boolean InterfaceHasIpv6Enabled(NetworkInterface @interface)
    {
      try
      {
        IPv6InterfaceProperties properties = @interface.GetIPProperties().GetIPv6Properties();
        // Index is read only to force the property lookup. On an interface without IPv6 the call
        // before it throws NetworkInformationException, which is reported as false.
        return properties.Index > -999;
      }
      catch (NetworkInformationException)
      {
        return false;
      }
      catch (Exception e)
      {
        throw e;
      }
    }

    /// <summary>
    /// Connect to the switch (only when the GF_TCP, GF_UDP type is relayed).
    /// </summary>
    private void ConnectBalancer()
    {
      lock (this)
      {
        // The balancer is asked only when no relay is known; Close and Initialize reset raddr and
        // rport to force a new lookup. An IPv6 net asks it through ConnectBalancerIPv6 below.
        if (!isIPv6 && (raddr == null || rport == -1))
        {
          Socket socket = null;
          Stream stream = null;
          try
          {
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            if (GFNetUtils.ConnectTimeouted(socket, svraddr, svrport, GetTimeout()))
            {
              socket.ReceiveTimeout = GetTimeout();
              socket.SendTimeout = GetTimeout();
              JsonObject jsn = new JsonObject();
              jsn.Put(GFS_INT_PROTO, stype.GetSType());
              jsn.Put("svcaId", svcaId);
              MemoryStream mos = new MemoryStream();
              byte[] pkt = NETCHARSET.GetBytes(jsn.ToJsonString());
              // Frame: the body length as a 5-byte hex header, then the UTF-8 JSON body. For a
              // 42-byte body, ToHexBytes(42, 5) produces the header and 47 bytes go on the wire.
              StrUtils.Write(mos, StrUtils.ToHexBytes(pkt.Length, 5));
              StrUtils.Write(mos, pkt);
              stream = new NetworkStream(socket);
              pkt = mos.ToArray();
              StrUtils.Write(stream, pkt);
              pkt = new byte[5];
              // The answer may arrive in pieces, so each part is read until its buffer is full.
              StrUtils.Read(stream, pkt);
              long rawSize = StrUtils.HexToLong(pkt);
              // The reply length is checked before allocating, so a corrupt header cannot make the
              // client allocate more than 65536 bytes.
              if (rawSize < 0 || rawSize > MAXPKTSZ)
              {
                throw new GFNetException("invalid response size: " + rawSize);
              }
              int size = (int)rawSize;
              pkt = new byte[size];
              StrUtils.Read(stream, pkt);
              String resp = NETCHARSET.GetString(pkt);
              JsonObject rjsn = (JsonObject)Json.Parse(resp);
              raddr = rjsn.GetString("ipAddr");
              rport = rjsn.GetInt("portNo");
            }
            else
            {
              throw new Exception("connect failed.");
            }
          }
          catch (Exception e)
          {
            // Every failure, including the explicit size check and a refused connection, is
            // rewrapped with the balancer address. Callers therefore only ever see GFNetException
            // from here.
            throw new GFNetException("cannot connect to " + GetSvraddr() + ":" + GetSvrport(), e);
          }
          finally
          {
            try
            {
              if (stream != null) stream.Close();
            }
            catch (Exception)
            { }
            try
            {
              // socket is still null if its constructor threw. The NullReferenceException is
              // swallowed, so the original error still propagates.
              socket.Close();
            }
            catch (Exception)
            { }
          }
        }
      }

      Console.WriteLine("isIPv6 : " + isIPv6);
      // The IPv6 lookup takes the place of the IPv4 block above. Its own check at the top makes it
      // a no-op when a relay is already known.
      if (isIPv6 == true)
        ConnectBalancerIPv6();
    }

    /// <summary>
    /// connect to the ipv6 server
    /// </summary>    
    private void ConnectBalancerIPv6()
    {
      lock (this)
      {
        if (raddr == null || rport == -1)
        {
          Socket socket = null;
          Stream stream = null;
          try
          {
            socket = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
            if (GFNetUtils.ConnectTimeouted(socket, svraddr, svrport, GetTimeout()))
            {
              socket.ReceiveTimeout = GetTimeout();
              socket.SendTimeout = GetTimeout();
              JsonObject jsn = new JsonObject();
              jsn.Put(GFS_INT_PROTO, stype.GetSType());
              jsn.Put("svcaId", svcaId);
              MemoryStream mos = new MemoryStream();
              byte[] pkt = NETCHARSET.GetBytes(jsn.ToJsonString());
              StrUtils.Write(mos, StrUtils.ToHexBytes(pkt.Length, 5));
              StrUtils.Write(mos, pkt);
              stream = new NetworkStream(socket);
              pkt = mos.ToArray();
              StrUtils.Write(stream, pkt);
              pkt = new byte[5];
              StrUtils.Read(stream, pkt);
              // Same 5-byte hex length frame as the IPv4 balancer path, and the same 65536-byte
              // limit on the reply.
              long rawSize = StrUtils.HexToLong(pkt);
              if (rawSize < 0 || rawSize > MAXPKTSZ)
              {
                throw new GFNetException("invalid response size: " + rawSize);
              }
              int size = (int)rawSize;
              pkt = new byte[size];
              StrUtils.Read(stream, pkt);
              String resp = NETCHARSET.GetString(pkt);
              JsonObject rjsn = (JsonObject)Json.Parse(resp);
              raddr = rjsn.GetString("ipAddr");
              rport = rjsn.GetInt("portNo");
            }
            else
            {
              throw new Exception("connect failed.");
            }
          }
          catch (Exception e)
          {
            Console.WriteLine("Exception : " + isIPv6);
            throw new GFNetException("cannot connect to " + GetSvraddr() + ":" + GetSvrport(), e);
          }
          finally
          {
            try
            {
              if (stream != null) stream.Close();
            }
            catch (Exception)
            { }
            try
            {
              socket.Close();
            }
            catch (Exception)
            { }
          }
        }
      }
    }

    /// <summary>
    /// Connects using the connection information to the relevant server based on the connection type of the network. (Asynchronous, non - block)
    /// </summary>
    /// <param name="req">The node for the service.</param>
    /// <param name="handler">Internal instance to handle the response packet</param>
    /// <see cref="ConnectInternal"/>
    /// <seealso cref="TORLATIA.Net.CSGFNet.ConnectServiceHandler"/>
    public void Connect(Json req, ResponseReceived handler)
    {
      (new GFConnector(handler, req, this)).Start();
    }

    internal Json ConnectInternal(Json req)
    {
      Console.WriteLine("ConnectInternal req");
      return ConnectInternal(req, null, 0);
    }

    /// <summary>
    /// Actually connects to the connecting object of the test server.
    /// Called in the Connect method in a thread.
    /// </summary>
    /// <param name="req">The node for the service.</param>
    /// <returns>Response node</returns>
    /// <see cref="SelectChannel"/>
    /// <see cref="ConnectPrivate"/>
    /// <see cref="ConnectBalancer"/>
    /// <seealso cref="Connect"/>
    internal Json ConnectInternal(Json req, String addr, int port)
    {
      Console.WriteLine("ConnectInternal " + brunning);
      // Only one connection per instance: a second connect while running is rejected, not queued.
      if (!brunning)
      {
        try
        {
          // State is reset before svcaId is read, so a failed attempt always starts from cleared
          // counters, keys and request list.
          Initialize();
          svcaId = ((JsonObject)req).GetString("svcaId");
          if (StrUtils.IsNull(svcaId))
          {
            throw new GFNetException("required element 'svcaId' missing.");
          }
          // When no address is passed, the relay is resolved through the balancer; otherwise it is
          // used directly, as for a server reconnect command.
          if (addr == null)
          {
            ConnectBalancer();
          }
          else
          {
            raddr = addr;
            rport = port;
          }
          // brunning must be true before ConnectPrivate, because the subclass send paths return or
          // throw when it is false.
          brunning = true;
          Json res = null;

          JsonObject connect = (JsonObject)ConnectPrivate(raddr, rport, req);
          if (connect != null)
          {
            // A resCode other than 0 leaves res null, and no Checker starts. brunning stays true,
            // so the caller must Close before connecting again.
            if (connect.GetInt("resCode") == 0)
            {
              Json rqres = connect.Get("result");
              if (rqres != null)
              {
                res = rqres;
              }
              else
              {
                res = connect;
              }

              if (checker == null)
              {
                checker = new Checker(this);
                checker.Start();
              }
            }
          }
          // The request is kept so that Reconnect can replay it. It is kept even when the connect
          // was rejected.
          conreq = req;
          return res;
        }
        catch (Exception e)
        {
          // Close clears brunning and the relay, so a later ConnectInternal is allowed to retry.
          Close();
          if (e is GFNetException)
          {
            throw (GFNetException)e;
          }
          else
          {
            throw new GFNetException("connect failed.", e);
          }
        }
      }
      else
      {
        throw new GFNetException("connected already.");
      }
    }

    /// <summary>
    /// This method closes the connection.
    /// After closing, the EventReceived connectionClosed method is called to notify.
    /// </summary>
    /// <see cref="IGFNetEventHandler.ConnectionClosed"/>
    public void Close()
    {
      // The check runs outside the lock, so two concurrent Close calls can both pass it.
      // ClosePrivate is called outside the lock so that a transport close that blocks does not
      // hold this.
      if (brunning)
      {
        lock (this)
        {
          raddr = null;
          rport = -1;
          brunning = false;
          if (checker != null)
          {
            // The Checker is stopped before the transport closes. Terminate sets interrupted, so
            // the wakeup from Thread.Interrupt is not reported as an error.
            checker.Terminate();
            checker = null;
          }
        }
        ClosePrivate();
      }
    }

    /// <summary>
    /// Sends a request to the connected server.
    /// </summary>
    /// <param name="req">The request node for the service.</param>
    /// <param name="handler">Response handler</param>
    /// <see cref="Request(Json, ResponseReceived"/>
    public virtual void Request(Json req, IResponseHandler handler)
    {
      Request(req, new ResponseReceived(handler.ResponseReceived));
    }

    internal void CheckApndrRmvr(Json req)
    {
      // The request must be a JsonObject with a "requests" array; otherwise this throws before
      // anything is sent.
      JsonArray jar = (JsonArray)((JsonObject)req).Get(GFS_JSN_REQS);
      for (int i = 0; i < jar.Size(); i++)
      {
        JsonObject jo = (JsonObject)jar.Get(i);
        String svcId = jo.GetString("svcId");
        String funcId = jo.GetString("funcId");
        for (int j = 0; j < GFS_REQ_APNDR.Length; j++)
        {
          String[] arr = GFS_REQ_APNDR[j];
          if (arr[0].Equals(svcId) && arr[1].Equals(funcId))
          {
            lock (reqsave)
            {
              // A matching login or join-channel entry is copied and kept. Its duplicate stays
              // valid even if the caller later changes the request.
              reqsave.AddLast(jo.Duplicate());
            }
          }
        }
        for (int j = 0; j < GFS_REQ_RMVR.Length; j++)
        {
          String[] arr = GFS_REQ_RMVR[j];
          if (arr[0].Equals(svcId) && arr[1].Equals(funcId))
          {
            lock (reqsave)
            {
              // The matching leave or logout pair removes only the first stored entry with those
              // ids. Removing during foreach is allowed only because of the break that follows.
              foreach (Json js in reqsave)
              {
                JsonObject ox = (JsonObject)js;
                if (arr[0].Equals(ox.GetString("svcId")) && arr[1].Equals(ox.GetString("funcId")))
                {
                  reqsave.Remove(js);
                  break;
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Sends a request to the connected server.
    /// </summary>
    /// <param name="req">The request node for the service.</param>
    /// <param name="handler">Response handler</param>
    /// <see cref="Request(Json, IResponseHandler"/>
    public virtual void Request(Json req, ResponseReceived handler)
    {
      if (brunning)
      {
        // Save and remove run before sending, so the saved list also reflects requests that later
        // fail or time out.
        CheckApndrRmvr(req);
        GFPacket pkt = new GFPacket('R', NextSeq(), 0, req, isEnc, isDebug, isZip, isEncZip, GetSessionKey());
        lock (reqs)
        {
          // The ReqItem is registered before sending, so a fast reply on the receive thread can
          // always find it by sequence number.
          reqs.AddLast(new ReqItem(pkt.GetPser(), handler, this));
        }
        lock (this)
        {
          SendInternal(pkt);
        }
      }
      else
      {
        throw new GFNetException("socket not connected.");
      }
    }

    /// <summary>
    /// Sends an event to the connected server.
    /// </summary>
    /// <param name="evt">The event information to be sent.</param>
    public void SendEvent(Json evt)
    {
      if (brunning)
      {
        GFPacket pkt = new GFPacket('E', NextSeq(), 0, evt, isEnc, isDebug, isZip, isEncZip, GetSessionKey());
        SendInternal(pkt);
      }
      else
      {
        throw new GFNetException("socket not connected.");
      }
    }

    /// <summary>
    /// Calculate a message number to be sent.
    /// </summary>
    /// <returns>Message Number</returns>
    internal virtual long NextSeq()
    {
      lock (seqlock)
      {
        // Sequence numbers wrap within the unsigned 32-bit range and skip 0, which is used as "no
        // reference": after 4294967295 the next value is 1.
        if (msgseq == 4294967295)
        {
          return msgseq = 1;
        }
        return ++msgseq;
      }
    }

    internal Json NotImplemented(GFPacket pkt)
    {
      return null;
    }

    internal virtual Json ConnAccept(GFPacket pkt)
    {
      return NotImplemented(pkt);
    }

    internal virtual Json ConnClose(GFPacket pkt)
    {
      // A server close only clears brunning here. The Checker loop then ends and reports the
      // closed connection.
      brunning = false;
      return NotImplemented(pkt);
    }

    internal virtual void WaitClose()
    {
    }

    internal virtual Json ResendRequest(GFPacket pkt)
    {
      return NotImplemented(pkt);
    }

    /// <summary>
    /// Closes the connection and connects again with the saved connection request.
    /// </summary>
    /// <param name="addr">Address of the relay, or null to ask the balancer</param>
    /// <param name="port">Port of the relay</param>
    protected void Reconnect(String addr, int port)
    {
      Console.WriteLine("Reconnect " + addr + ", " + port);
      // Close resets raddr and rport. With a null addr, ConnectInternal therefore asks the
      // balancer again.
      Close();
      ConnectInternal(conreq, addr, port);
    }

    internal void Reconnect()
    {
      Reconnect(null, 0);
    }

    internal Json ProcessProtoEvents(JsonObject evts)
    {
      String cmd = evts.GetString(GFS_JSN_CMD);
      if (cmd != null)
      {
        if (GFS_CMD_RECONN.Equals(cmd))
        {
          // Without an address in the command, the relay is asked of the balancer again.
          Reconnect(evts.GetString(GFS_JSN_ADDR), evts.GetInt(GFS_JSN_PORT));
        }
        else if (GFS_CMD_USERINFO.Equals(cmd))
        {
          String ckey = evts.GetString(GFS_INT_CKEY);
          String ukey = evts.GetString(GFS_INT_UKEY);
          if (!StrUtils.IsNull(ckey))
          {
            // A later userInfo command replaces the key it carries.
            variables[GFS_INT_CKEY] = ckey;
          }
          if (!StrUtils.IsNull(ukey))
          {
            variables[GFS_INT_UKEY] = ukey;
          }
        }
        else
        {
          throw new GFNetException("unknown command: " + evts.ToJsonString());
        }
      }
      else
      {
        throw new GFNetException("command not found in internal protocol: " + evts.ToJsonString());
      }
      return null;
    }

    internal Json ProcessProtoRequest(JsonArray reqs)
    {
      JsonObject jao = new JsonObject();
      jao.Put(GFS_INT_PROTO, true);
      JsonObject res = new JsonObject();
      jao.Put(GFS_JSN_RESS, res);
      for (int i = 0; i < reqs.Size(); i++)
      {
        String key = reqs.GetString(i);
        // A key that was never received is answered with null rather than left out.
        res.Put(key, (String)variables[key]);
      }
      return jao;
    }

    internal Json ProcessProto(JsonObject req)
    {
      JsonObject evts = (JsonObject)req.Get(GFS_JSN_EVTS);
      JsonArray reqs = (JsonArray)req.Get(GFS_JSN_REQS);
      if (evts != null)
      {
        return ProcessProtoEvents(evts);
      }
      else if (reqs != null)
      {
        return ProcessProtoRequest(reqs);
      }
      else
      {
        throw new GFNetException("unknown internal protocol: " + req.ToJsonString());
      }
    }

    internal virtual void PacketRcvProc(GFPacket pkt)
    {
      // Holding this lock serialises packet handling with Close, Initialize and sends that lock
      // this. Handlers run under this lock, so a handler that waits on another thread which locks
      // this will deadlock.
      lock (this)
      {
        char pi = pkt.GetPkind();
        switch (pi)
        {
          case 'D':
            ConnAccept(pkt);
            break;
          case 'H':
            break;
          case 'Q':
            // While suspended, a server close packet is ignored, so a paused app keeps its logical
            // session.
            if (!isSuspended)
            {
              ConnClose(pkt);
            }
            break;
          case 'E':
            JsonObject evt = (JsonObject)pkt.GetJsn();
            if (evt.GetBoolean(GFS_INT_PROTO))
            {
              ProcessProto(evt);
            }
            else
            {
              evtHdr.EventReceived(evt);
            }
            break;
          case 'R':
            JsonObject req = (JsonObject)pkt.GetJsn();
            Json resp = null;
            if (req.GetBoolean(GFS_INT_PROTO))
            {
              resp = ProcessProto(req);
            }
            else
            {
              resp = evtHdr.RequestReceived(req);
            }
            // A null reply from the internal protocol or the handler sends nothing; the server
            // gets no 'S' for that request.
            if (resp != null)
            {
              SendInternal(new GFPacket('S', NextSeq(), pkt.GetPser(), resp, isEnc, isDebug, isZip, isEncZip, GetSessionKey()));
            }
            break;
          case 'T':
            resendrcnt++;
            ResendRequest(pkt);
            break;
          case 'S':
            ResponseReceived handler = null;
            lock (reqs)
            {
              IEnumerator iter = reqs.GetEnumerator();
              while (iter.MoveNext())
              {
                ReqItem ri = (ReqItem)iter.Current;
                // A reply is matched to its request through its reference serial. Replies with no
                // match, such as ones that already timed out, are dropped silently.
                if (ri.msgseq == pkt.GetRser())
                {
                  reqs.Remove(ri);
                  handler = ri.handler;
                  break;
                }
              }
            }
            if (handler != null)
            {
              handler(pkt.GetJsn());
            }
            break;
          default:
            throw new GFNetException("unknown packet indicator: " + pi);
        }
      }
    }

    internal void SetParams(String addr, int port, IGFNetEventHandler evtHdr, int timeout, bool isEnc)
    {
      svraddr = addr;
      svrport = port;
      this.evtHdr = evtHdr;
      this.timeout = timeout;
    }

    public int GetTimeout()
    {
      return timeout;
    }

    public String GetSvraddr()
    {
      return svraddr;
    }

    public int GetSvrport()
    {
      return svrport;
    }

    public bool IsRunning()
    {
      return brunning;
    }

    public void SetDebug(bool isDebug)
    {
      this.isDebug = isDebug;
    }

    public void SetEncryption(bool isEnc)
    {
      this.isEnc = isEnc;
      isEncZip = this.isEnc && isZip;
    }

    public void SetZip(bool isZip)
    {
      this.isZip = isZip;
      isEncZip = isEnc && this.isZip;
    }

    /// <summary>
    /// Returns the number of retransmissions received.
    /// </summary>
    /// <returns>number of retransmissions received</returns>
    public int GetResendRecvCount()
    {
      return resendrcnt;
    }

    /// <summary>
    /// Returns the number of retransmissions sent.
    /// </summary>
    /// <returns>number of retransmissions sent</returns>
    public int GetResendSendCount()
    {
      return resendscnt;
    }

    internal abstract Json ConnectPrivate(String addr, int port, Json req);
    internal abstract void ClosePrivate();
    internal abstract void SendPrivate(GFPacket data);

    /// <summary>
    /// The Request class includes in its collection what it sends.
    /// For future timeout handling.
    /// </summary>
    /// <remarks>
    /// TCP, TLS 사용시 수신된 레코드를 메세지번호로 식별하여 응답 핸들러에게 보낸다.
    /// </remarks>
    internal class ReqItem
    {
      public long msgseq;
      public long limitTime;
      public ResponseReceived handler;
      public ReqItem(long msgseq, ResponseReceived handler, GFNet net)
      {
        this.msgseq = msgseq;
        this.handler = handler;
        // TickCount is an int in milliseconds that wraps about every 24.9 days. Near the wrap,
        // limitTime and current can compare the wrong way.
        limitTime = Environment.TickCount + net.timeout;
      }
      public Boolean CheckTimedout(long current)
      {
        if (limitTime < current)
        {
          // The handler runs while the Checker holds the reqs lock, so it must not send a request
          // on this net from another thread and wait for it.
          handler.Invoke(errRes);
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// The thread to handle Close event.
    /// </summary>
    private class CloseThread : ThreadWrapper
    {
      private GFNet net;
      public CloseThread(GFNet net)
      {
        this.net = net;
      }
      public override void Run()
      {
        net.evtHdr.ConnectionClosed();
      }
    }
    /// <summary>
    /// The thread for the timeout of the network.
    /// GFNetCLS, TCP, UDP, IPC, ZMQ
    /// </summary>
    private class Checker : ThreadWrapper
    {
      private Thread curr;
      private GFNet net;
      public Checker(GFNet net)
      {
        this.net = net;
      }
      public override void Run()
      {
        curr = Thread.CurrentThread;
        net.lastCheck = Environment.TickCount;
        // Each pass sleeps 1 s, so timeouts are detected up to about a second late.
        while (net.brunning)
        {
          try
          {
            Thread.Sleep(1000);
            if (net.isSuspended)
            {
              // A paused net waits up to its timeout before the next pass; Close wakes it through
              // Terminate.
              lock (this)
              {
                Monitor.Wait(this, net.timeout);
              }
            }
            // A keep-alive goes out when GetCheckTime has passed: 10000 ms by default, 60000 ms
            // for GFNetCLS.
            if ((Environment.TickCount - net.lastCheck) >= net.GetCheckTime())
            {
              GFPacket pkt = new GFPacket('H', net.NextSeq(), 0, null, net.isEnc, net.isDebug, net.isZip, net.isEncZip, net.GetSessionKey());
              net.SendInternal(pkt);
              net.lastCheck = Environment.TickCount;
            }
            // Timed-out items are collected first and removed after the scan, because a LinkedList
            // cannot change while it is being enumerated.
            ArrayList timedouts = new ArrayList();
            long current = Environment.TickCount;
            lock (net.reqs)
            {
              IEnumerator iter = net.reqs.GetEnumerator();
              while (iter.MoveNext())
              {
                ReqItem ri = (ReqItem)iter.Current;
                if (ri.CheckTimedout(current))
                {
                  timedouts.Add(ri);
                }
              }

              iter = timedouts.GetEnumerator();
              while (iter.MoveNext())
              {
                net.reqs.Remove((ReqItem)iter.Current);
              }
            }
          }
          catch (Exception e)
          {
            // A shutdown started by Terminate sets interrupted, so it is not reported as an
            // exception. Any other failure closes the net and reports the error once.
            if (!net.interrupted)
            {
              try
              {
                net.Close();
              }
              catch (GFNetException)
              { }
              net.evtHdr.ExceptionOccurred(e);
            }
          }
        }

        try
        {
          // Always runs on loop exit, so both a deliberate and a failed close notify the handler,
          // subject to the InformClosed once-only rule.
          net.InformClosed();
        }
        catch (Exception)
        { }
      }
      public void Terminate()
      {
        if (curr != null)
        {
          net.interrupted = true;
          curr.Interrupt();
        }
      }
    }
    /// <summary>
    /// Connector thread to connect to the server.
    /// </summary>
    private class GFConnector : ThreadWrapper
    {
      private ResponseReceived handler;
      private GFNet net;
      private Json req;
      public GFConnector(ResponseReceived handler, Json req, GFNet net)
      {
        this.handler = handler;
        this.req = req;
        this.net = net;
      }
      public override void Run()
      {
        // A failed connect ends this thread only, and reaches the handler as the shared error reply.
        Json result;
        try
        {
          result = net.ConnectInternal(req);
        }
        catch (Exception)
        {
          result = errRes;
        }
        handler.Invoke(result);
      }
    }
    /// <summary>
    /// Defines a callback function between the GFNet class and the internal class.
    /// </summary>
    /// <param name="result">Response node</param>
    public delegate void ResponseReceived(Json result);
  }
}
