/*
 * A singleton client for a lobby service, reached through GFNet. Req_Connect picks a host and
 * service id by platform, opens the socket and sends the app id and device identifiers. Its reply
 * callback stores the user key and name, the session keys, and the web host, base and app version.
 * getResult and getSize read batched replies whose "results" array holds one object per request,
 * and the IGFNetEventHandler callbacks at the end take no action.
 */
using UnityEngine;
using TORLATIA.Net.CSGFNet;
using TORLATIA.Net.JsonBase;
using System;
using System.Text;

public class NetManager : Singleton<NetManager>, IGFNetEventHandler
{
    private bool isLoading;
    private GFNet csock;

    /// <summary>
    /// Req_Connect sets appId and svcaID, and its reply callback fills userKey, userName, custKey,
    /// recKey, stayMon and loginKey.
    /// </summary>
    private string priID;
    private string svcaID;
    private string userKey;
    private string custKey;
    private string userName;
    private string appId;
    private string recKey;
    private string stayMon;
    private string loginKey;

    /// <summary>
    /// rsPath joins the web host and base with a slash; for example, "h" and "b" give "h/b".
    /// </summary>
    private string rsAddr;
    private string rsBase;
    private string rsPath;
    private string appVer;

    private JsonObject reqobj;
    private JsonArray reqarr;

    private JsonObject req;
    private JsonObject param;

    //서비스 아이디
    private string SVC_USR = "USR";
    private string SVC_RNK = "RNK";
    private string SVC_SNG = "SNG";
    private string SVC_CACH = "CACH";
    private string SVC_SNS = "SNS";

    /// <summary>
    /// Parameter key names. The connect reply is read with PM_CUST_KEY, PM_REC_KEY, PM_STAY_MON and
    /// PM_LOGIN_KEY, and IsSuccess reads PM_SUCCESS.
    /// </summary>
    private string PM_Req_No = "reqNo";
    private string PM_PRI_ID = "priId";
    private string PM_SVCA_ID = "svcaId";
    private string PM_SVC_ID = "svcId";
    private string PM_FUNC_ID = "funcId";
    private string PM_APP_ID = "appId";
    private string PM_REC_KEY = "recKey";
    private string PM_USER_KEY = "userKey";
    private string PM_CUST_KEY = "custKey";
    private string PM_STAY_MON = "stayMon";
    private string PM_LOGIN_KEY = "stayLoginKey";
    private string PM_PARAMS = "params";
    private string PM_REQUEST = "requests";
    private string PM_SUCCESS = "success";

    /// <summary>
    /// Set by SetIOSReview. When it is true, Req_Connect uses the test lobby host.
    /// </summary>
    bool isReview;

    /// <summary>
    /// Replaces the lobby host names below when set, for example with "127.0.0.1".
    /// </summary>
    public string lobbyHost = string.Empty;

    public string GetUserKey()
    {
        return userKey;
    }
    public string GetUserName()
    {
        return userName;
    }

    public bool IsLoading()
    {
        return isLoading;
    }

    public void SetIOSReview(bool r)
    {
        isReview = r;
    }

    public void Req_Connect()
    {
        try
        {
            appId = "5050";
            // recKey and stayMon start out null and stay that way unless the reply sets them.
            recKey = null;
            stayMon = null;

            string lobbyAddr = "lobby.example";
            bool isDev = false;
            if (isReview)
            {
                lobbyAddr = "test.lobby.example";
            }

            // iPhone and Android each get their own service id. Every other platform, such as the
            // editor, uses the Android id, the test host and dev mode.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                svcaID = "502";
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                svcaID = "501";
            }
            else
            {
                svcaID = "501";
                lobbyAddr = "test.lobby.example";
                isDev = true;
            }

            if (!string.IsNullOrEmpty(lobbyHost))
            {
                lobbyAddr = lobbyHost;
            }

            // The new socket registers this object as its event handler.
            csock = GFNet.Create(lobbyAddr, 9651, GFNetType.CLS, this, 25000, isDev, true, true);

            JsonObject q = new JsonObject();
            q.Put("appId", appId);
            q.Put("svcaId", svcaID);
            q.Put("priId",SystemInfo.deviceUniqueIdentifier);
            // hostMac takes the first 30 characters of the device identifier.
            q.Put("hostMac", SystemInfo.deviceUniqueIdentifier.Substring(0,30));

            // Runs when the lobby answers. The user key and id come from the first element of the
            // users array, the other keys from the top level, and the web settings from envVars.
            // Fields are assigned in order, so an exception part way through leaves the later ones
            // unchanged.
            csock.Connect(q, conres => {
                try
                {
                    JsonObject obres = (JsonObject)conres;
                    userKey = ((JsonObject)((JsonArray)obres.Get("users")).Get(0)).GetString("userKey");
                    userName = ((JsonObject)((JsonArray)obres.Get("users")).Get(0)).GetString("userId");
                    custKey = obres.GetString(PM_CUST_KEY);
                    recKey = obres.GetString(PM_REC_KEY);
                    stayMon = obres.GetString(PM_STAY_MON);
                    loginKey = obres.GetString(PM_LOGIN_KEY);

                    JsonObject envVars = (JsonObject)obres.Get("envVars");
                    rsAddr = envVars.GetString("webHost");
                    rsBase = envVars.GetString("webBase");
                    rsPath = rsAddr + "/" + rsBase;
                    appVer = envVars.GetString("appVer");
                }
                catch (System.Exception e)
                {
                }
            });
        }
        catch (GFNetException e)
        {
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// False when Req_Connect has not created a socket, or when the socket has stopped running.
    /// </summary>
    public bool SocketCheck(int type)
    {
        if (csock == null || !csock.IsRunning())
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Reads the success flag of one reply object.
    /// </summary>
    public bool IsSuccess(JsonObject jObj)
    {
        return jObj.GetBoolean(PM_SUCCESS);
    }

    /// <summary>
    /// Returns response.results[index].results.result.
    /// </summary>
    public Json getResult(Json response, int index)
    {
        return
            ((JsonObject)                       // JSON Object
                ((JsonObject)                   // JSON Object
                    ((JsonArray)                // JSON Array
                        ((JsonObject)response)  // JSON Object
                        .Get("results")         // JSON
                        )
                    .Get(index)                 // JSON
                )
                .Get("results")                 // JSON
            )
            .Get("result");                     // JSON
    }

    /// <summary>
    /// Counts the entries in response.results; index for getResult ranges from 0 to this count
    /// minus one.
    /// </summary>
    public int getSize(Json response)
    {
        return
            ((JsonArray)
               ((JsonObject)response).Get("results")
            ).Size();
    }

    /// <summary>
    /// IGFNetEventHandler callbacks: server events, exceptions and closure are ignored, and server
    /// requests are answered with null.
    /// </summary>
    public void EventReceived(Json data)
    {

    }

    public Json RequestReceived(Json data)
    {
        return null;
    }

    public void ExceptionOccurred(System.Exception e)
    {

    }

    public void ConnectionClosed()
    {

    }
}
