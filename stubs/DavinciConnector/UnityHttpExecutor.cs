// Stands in for the server connector library's HTTP executor (DavinciConnector.UnityHttpExecutor):
// instead of a web request it hands the request JSON to the in-process server stand-in and
// returns its JSON answer.
using System;
using GameServerStandIn;

namespace DavinciConnector
{
    /// <summary>
    /// One call to the server: the request envelope as JSON (see GameServer for its fields).
    /// </summary>
    public partial class HttpCall
    {
        public string Url;
        public string Method;
        public string Json;
    }

    /// <summary>
    /// The server's JSON answer envelope, or a NetworkError when the server could not be reached.
    /// </summary>
    public partial class HttpAnswer
    {
        public string Json;
        public string NetworkError;
    }

    public interface IHttpExecutor
    {
        HttpAnswer Execute(HttpCall call);
    }

    public partial class UnityHttpExecutor : IHttpExecutor
    {
        /// <summary>
        /// Asked before each call; the device is offline when it answers false. Null means the
        /// engine's Application.internetReachability decides.
        /// </summary>
        public static Func<bool> IsNetworkReachable;

        /// <summary>
        /// Takes the request JSON and gives the answer JSON. Null means the server stand-in of the
        /// current data folder.
        /// </summary>
        public static Func<string, string> ServerHandler;

        public HttpAnswer Execute(HttpCall call)
        {
            if (string.IsNullOrEmpty(call.Url))
            {
                return new HttpAnswer { NetworkError = "server connection disabled" };
            }
            bool reachable = IsNetworkReachable != null
                ? IsNetworkReachable()
                : UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable;
            if (!reachable)
            {
                return new HttpAnswer { NetworkError = "network unreachable" };
            }
            try
            {
                string answer = ServerHandler != null ? ServerHandler(call.Json) : GameServer.Current.Handle(call.Json);
                return new HttpAnswer { Json = answer };
            }
            catch (Exception e)
            {
                return new HttpAnswer { NetworkError = "connection failed: " + e.Message };
            }
        }
    }
}
