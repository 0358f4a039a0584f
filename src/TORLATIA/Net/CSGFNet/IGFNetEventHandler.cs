using System;
using TORLATIA.Net.JsonBase;

namespace TORLATIA.Net.CSGFNet
{
    /// <summary>
    /// What a GFNet reports to its owner: events and requests from the server, errors, and the end
    /// of the connection.
    /// </summary>
    public interface IGFNetEventHandler
    {
        void EventReceived(Json data);
        Json RequestReceived(Json data);
        void ExceptionOccurred(Exception e);
        void ConnectionClosed();
    }
}
