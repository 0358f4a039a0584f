/*
 * Sends every packet over its own short TCP connection to the relay saved at connect time. Each
 * send starts a Requester thread that opens a socket, writes one packet, hands each reply to a
 * handler, and closes the socket once a read fails. The session key from a 'D' reply is kept in
 * sesskey and doubles as the sequence number of later packets, so keep-alives and the closing 'Q'
 * carry it. Connecting runs a Requester on the calling thread and returns its last reply.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using TORLATIA.Net.JsonBase;
using TORLATIA.Util;

namespace TORLATIA.Net.CSGFNet
{
  /// <summary>
  /// This class describes the gf network.
  /// </summary>
  public class GFNetCLS : GFNet
  {
    /// <summary>
    /// Zero until a 'D' reply sets it. It is reset to zero on close or when a 'Q' reply arrives.
    /// </summary>
    private long sesskey = 0;
    private string conhost;
    /// <summary>
    /// Kept as text and parsed back to an int each time a Requester connects.
    /// </summary>
    private string conport;
    private Json conns;
    
    /// <summary>
    /// Hides the base interval. GetCheckTime returns this value, so keep-alive 'H' packets go out
    /// every 60 seconds instead of every 10.
    /// </summary>
    internal static readonly int CHECKTM = 60000;
    internal static string clsname = MethodBase.GetCurrentMethod().DeclaringType.Name;

    public GFNetCLS()
    {
    }

    /// <summary>
    /// Each packet, keep-alives included, opens its own connection. Replies go to the event
    /// handler, not to a request handler. Nothing is sent while brunning is false.
    /// </summary>
    internal override void SendPrivate(GFPacket data)
    {
      if (brunning)
      {
        Request(data, response =>
        {
          if (response != null)
          {
            try
            {
              evtHdr.EventReceived(response);
            }
            catch (GFNetException e)
            {
              System.Console.WriteLine("exception in handler eventReceived():" + e + ":" + clsname);
            }
          }
        });
      }
    }

    /// <summary>
    /// Connect to server.
    /// </summary>
    /// <param name="host">Address of the relay server</param>
    /// <param name="port">Port of the relay server</param>
    /// <param name="reqjsn">Connection request</param>
    /// <returns>Connection response</returns>
    internal override Json ConnectPrivate(String host, int port, Json reqjsn)
    {
      Json response = null;
      lock (this)
      {
        conhost = host;
        conport = "" + port;
        conns = null;
        // The connect packet has kind 'C'. Its reply, which also carries the session key when it
        // is a 'D', is stored in conns; it stays null when no reply comes.
        Requester req = new Requester(reqjsn, response1 =>
        {
          if (response1 != null)
          {
            try
            {
              conns = response1;
            }
            catch (GFNetException e)
            {
              System.Console.WriteLine("exception in handler eventReceived():" + e + ":" + clsname);
            }
          }
        }, 'C', this);
        // Run, not Start, so the reply is read on this thread. The method returns only after the
        // receive loop ends, that is, when the server closes the socket or no packet arrives
        // within the timeout. If several replies come, conns holds the last.
        req.Run();
        response = conns;
      }
      return response;
    }

    internal override void ClosePrivate()
    {
      lock (this)
      {
        try
        {
          GFPacket pkt = new GFPacket('Q', sesskey, 0, null, isEnc, isDebug, isZip, isEncZip);
          // Close clears brunning before calling here, and SendPrivate drops packets while it is
          // false, so it is raised for this send only. The packet already holds the key, which is
          // cleared below.
          brunning = true;
          SendInternal(pkt);
          Thread.Sleep(1000);
        }
        catch (System.Exception)
        { }
        brunning = false;
        sesskey = 0;
      }
    }

    internal override int GetCheckTime()
    {
      return CHECKTM;
    }

    /// <summary>
    /// Every packet built through the base class takes the session key in place of a running
    /// counter.
    /// </summary>
    internal override long NextSeq()
    {
      return sesskey;
    }

    public void Request(GFPacket pkt, ResponseReceived handler)
    {
      if (brunning)
      {
        Requester req = new Requester(pkt, handler, this);
        req.Start();
      }
      else
      {
        throw new GFNetException("socket not connected.");
      }
    }

    public void Request(Json req, ResponseReceived handler, char pi)
    {
      if (brunning)
      {
        Requester reqr = new Requester(req, handler, pi, this);
        reqr.Start();
      }
      else
      {
        throw new GFNetException("socket not connected.");
      }
    }

    /// <summary>
    /// Replies go straight to the handler from the requester thread. The base list of pending
    /// requests and its timeout check are not used.
    /// </summary>
    public override void Request(Json req, ResponseReceived handler)
    {
      Request(req, handler, 'R');
    }

    /// <summary>
    /// This class performs actual requests.
    /// </summary>
    private class Requester : ThreadWrapper
    {
      private ResponseReceived handler;
      private Json req;
      private GFPacket reqpkt;
      private char pi = 'R';
      internal static string clsname = MethodBase.GetCurrentMethod().DeclaringType.Name;
      private GFNetCLS net;
      public Requester(Json req, ResponseReceived handler, char pi, GFNetCLS net)
      {
        this.handler = handler;
        this.req = req;
        this.pi = pi;
        this.net = net;
      }
      public Requester(GFPacket pkt, ResponseReceived handler, GFNetCLS net)
      {
        this.handler = handler;
        this.reqpkt = pkt;
        this.net = net;
      }
      public string toString()
      {
        return clsname;
      }
      public override void Run()
      {
        try
        {
          Socket socket = null;

          // The address family follows the shared static flag, so it must match the address kept
          // in conhost.
          if (false == isIPv6)
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
          else
            socket = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);

          if (GFNetUtils.ConnectTimeouted(socket, net.conhost, System.Convert.ToInt32(net.conport), net.GetTimeout()))
          {
            try
            {
              socket.ReceiveTimeout = net.GetTimeout();
              socket.SendTimeout = net.GetTimeout();
              Stream stream = new NetworkStream(socket);
              GFPacket respkt = null;
              if (reqpkt != null)
              {
                respkt = reqpkt;
              }
              else
              {
                // Built on the worker thread, so it takes the session key current when the thread
                // runs.
                respkt = new GFPacket(pi, net.sesskey, 0, req, net.isEnc, net.isDebug, net.isZip, net.isEncZip);
              }
              respkt.Send(stream, net.timeout);

              // Reads replies until Receive throws. A read timeout after net.timeout is the usual
              // way this loop ends.
              while (true)
              {
                try
                {
                  respkt = GFPacket.Receive(stream, net.timeout, this, net.isEnc, net.isDebug, net.isZip, net.isEncZip);
                  if (respkt.GetPkind() == 'Q')
                  {
                    net.brunning = false;
                    net.sesskey = 0;
                    net.InformClosed();
                  }
                  else
                  {
                    if (respkt.GetPkind() == 'D')
                    {
                      // Example: a 'D' reply whose serial is 42 makes 42 the key and the sequence
                      // number of later packets.
                      net.sesskey = respkt.GetPser();
                    }
                    if (handler != null)
                    {
                      try
                      {
                        handler.Invoke(respkt.GetJsn());
                      }
                      catch (System.Exception)
                      { }
                    }
                  }
                }
                catch (System.Exception)
                {
                  // A failed read ends the loop without an error reply to the handler.
                  break;
                }
              }
            }
            catch (GFNetException e)
            {
              System.Console.WriteLine("GFNetException...");
              throw e;
            }
            catch (System.Exception e)
            {
              System.Console.WriteLine("Exception... throw new GFNetException");
              throw new GFNetException("request failed.", e);
            }
            finally
            {
              try
              {
                socket.Close();
              }
              catch (System.Exception)
              { }
            }
          }
          else
          {
            System.Console.WriteLine("else... throw new Exception");
            socket.Close();
            throw new System.Exception("connect failed.");
          }
        }
        catch (System.Exception)
        {
          // Any failure before the loop, such as a failed connect or send, reaches the handler as
          // the shared timeout error.
          if (handler != null)
          {
            handler.Invoke(GFNet.errRes);
          }
        }
      }

    }

  }
}
