// Stands in for the server connector library's request base classes (DavinciConnector).
// A request names its endpoint, whether it needs a session, its response type and its JSON body.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DavinciConnector
{
    /// <summary>
    /// Base of every request. Subclasses override Endpoint (and the other virtual members when the
    /// defaults do not fit). The public fields and properties of the subclass form the JSON body,
    /// unless GetBody is overridden.
    /// </summary>
    public abstract partial class Request
    {
        /// <summary>
        /// Path below the API url, e.g. "user/login" or "game/state".
        /// </summary>
        [JsonIgnore]
        public abstract string Endpoint { get; }

        [JsonIgnore]
        public virtual string Method
        {
            get { return "POST"; }
        }

        /// <summary>
        /// Requests that need a session wait until QueueExecutor.QueuePersistedRequests runs with
        /// a session (after login).
        /// </summary>
        [JsonIgnore]
        public virtual bool RequiresSession
        {
            get { return true; }
        }

        /// <summary>
        /// A waiting request is written to the persistence so it is sent on a later run if the
        /// app closes before login. Defaults to RequiresSession.
        /// </summary>
        [JsonIgnore]
        public virtual bool Persistent
        {
            get { return RequiresSession; }
        }

        /// <summary>
        /// The type the JSON answer is parsed into, for listeners and for callbacks.
        /// </summary>
        [JsonIgnore]
        public virtual Type ResponseType
        {
            get { return typeof(Response); }
        }

        /// <summary>
        /// The JSON body sent to the server.
        /// </summary>
        public virtual JToken GetBody()
        {
            return JObject.FromObject(this, JsonSerializer.Create(Utils.JsonSettings));
        }

        public override string ToString()
        {
            return GetType().Name + " (" + Endpoint + ")";
        }
    }

    /// <summary>
    /// A request whose answer is parsed into TResponse.
    /// </summary>
    public abstract partial class Request<TResponse> : Request where TResponse : Response
    {
        [JsonIgnore]
        public override Type ResponseType
        {
            get { return typeof(TResponse); }
        }
    }
}
