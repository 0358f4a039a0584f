using TORLATIA.Net.JsonBase;

namespace TORLATIA.Net.CSGFNet
{
    /// <summary>
    /// Receives the reply to one request.
    /// </summary>
    public interface IResponseHandler
    {
        void ResponseReceived(Json result);
    }
}
