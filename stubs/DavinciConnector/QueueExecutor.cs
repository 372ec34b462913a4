// Stands in for the server connector library's request queue (DavinciConnector.QueueExecutor):
// requests are queued, sent on the next Update through the executor, and their answers delivered
// on the Update after that to the callback and then to the listeners of the request type.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DavinciConnector
{
    public partial class QueueExecutor
    {
        private const string PersistenceWaitingRequests = "queue_executor_waiting_requests";

        private class Entry
        {
            public string Id;
            public Request Request;
            public Type ParseType;
            public Action<Response, Error> Callback;
        }

        private class Sent
        {
            public Entry Entry;
            public HttpAnswer Answer;
        }

        private class Listener
        {
            public Action<Type, Response> Handler;
            public Type[] RequestTypes;
        }

        /// <summary>
        /// A waiting request as it is kept in the persistence.
        /// </summary>
        private class StoredRequest
        {
            public string id;
            public string type;
            public string json;
        }

        private readonly string m_apiUrl;
        private readonly int m_applicationId;
        private readonly IPersistence m_persistence;
        private readonly IHttpExecutor m_executor;
        private readonly byte[] m_key;

        private readonly List<Entry> m_toSend = new List<Entry>();
        private readonly List<Entry> m_waiting = new List<Entry>();
        private readonly List<Sent> m_sent = new List<Sent>();
        private readonly List<Listener> m_listeners = new List<Listener>();
        private readonly HashSet<Delegate> m_forceUpgradeNotified = new HashSet<Delegate>();

        public QueueExecutor(string apiUrl, int applicationId, IPersistence persistence, IHttpExecutor executor, byte[] key)
        {
            m_apiUrl = apiUrl ?? string.Empty;
            m_applicationId = applicationId;
            m_persistence = persistence ?? new MemoryPersistence();
            m_executor = executor ?? new UnityHttpExecutor();
            m_key = key;
            Platform = "android";
        }

        /// <summary>
        /// Raised when an answer says this app version is too old: once for each handler.
        /// </summary>
        public event Action ForceUpgradeReceivedEvent;

        public long UserId { get; set; }

        public string Session { get; set; }

        public string Version { get; set; }

        public string Locale { get; set; }

        public string DeviceModel { get; set; }

        public string OSVersion { get; set; }

        public string Platform { get; set; }

        public string UserAgent { get; set; }

        public string ApiUrl
        {
            get { return m_apiUrl; }
        }

        public int ApplicationId
        {
            get { return m_applicationId; }
        }

        public bool HasSession
        {
            get { return UserId != 0 && !string.IsNullOrEmpty(Session); }
        }

        /// <summary>
        /// Requests waiting for a session, plus those still to be sent or delivered.
        /// </summary>
        public int PendingCount
        {
            get { return m_waiting.Count + m_toSend.Count + m_sent.Count; }
        }

        /// <summary>
        /// Queues the request; listeners get its answer parsed into the request's response type.
        /// </summary>
        public void QueueRequest(Request request)
        {
            Enqueue(request, request.ResponseType, null);
        }

        /// <summary>
        /// Queues the request; the callback gets the answer (or null and the error) on a later
        /// Update. The answer is parsed into the request's response type when that is a T,
        /// otherwise into T.
        /// </summary>
        public void QueueRequest<T>(Request request, Action<T, Error> callback = null) where T : Response
        {
            Type parseType = typeof(T).IsAssignableFrom(request.ResponseType) ? request.ResponseType : typeof(T);
            Action<Response, Error> wrapped = null;
            if (callback != null)
            {
                wrapped = (response, error) => callback(response as T, error);
            }
            Enqueue(request, parseType, wrapped);
        }

        /// <summary>
        /// The listener gets (request type, answer) for every successful answer to a request of
        /// one of the given types (or a subclass of one).
        /// </summary>
        public void ListenToRequests(Action<Type, Response> listener, params Type[] requestTypes)
        {
            if (listener == null)
            {
                return;
            }
            m_listeners.Add(new Listener { Handler = listener, RequestTypes = requestTypes ?? new Type[0] });
        }

        /// <summary>
        /// Sends the requests that waited for a session: those queued in this run and those kept
        /// in the persistence from an earlier run. Does nothing without a session.
        /// </summary>
        public void QueuePersistedRequests()
        {
            if (!HasSession)
            {
                UnityEngine.Debug.LogWarning("QueueExecutor: no session yet, " + m_waiting.Count + " requests keep waiting");
                return;
            }

            HashSet<string> inMemory = new HashSet<string>(m_waiting.Select(e => e.Id));
            List<Entry> restored = new List<Entry>();
            foreach (StoredRequest stored in LoadStoredRequests())
            {
                if (inMemory.Contains(stored.id))
                {
                    continue;
                }
                Request request = RestoreRequest(stored);
                if (request != null)
                {
                    restored.Add(new Entry { Id = stored.id, Request = request, ParseType = request.ResponseType });
                }
            }

            UnityEngine.Debug.Log("QueueExecutor: logged in, sending " + (restored.Count + m_waiting.Count) + " requests held until now");
            m_toSend.AddRange(restored);
            m_toSend.AddRange(m_waiting);
            m_waiting.Clear();
            m_persistence.Remove(PersistenceWaitingRequests);
        }

        /// <summary>
        /// Called once a frame: delivers the answers that arrived since the last call, then sends
        /// what is queued (its answers come on the next call).
        /// </summary>
        public void Update()
        {
            if (m_sent.Count > 0)
            {
                List<Sent> arrived = new List<Sent>(m_sent);
                m_sent.Clear();
                foreach (Sent sent in arrived)
                {
                    Deliver(sent.Entry, sent.Answer);
                }
            }

            if (m_toSend.Count > 0)
            {
                List<Entry> sending = new List<Entry>(m_toSend);
                m_toSend.Clear();
                foreach (Entry entry in sending)
                {
                    m_sent.Add(new Sent { Entry = entry, Answer = Send(entry) });
                }
            }
        }

        private void Enqueue(Request request, Type parseType, Action<Response, Error> callback)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            Entry entry = new Entry { Id = Guid.NewGuid().ToString("N"), Request = request, ParseType = parseType, Callback = callback };
            if (request.RequiresSession && !HasSession)
            {
                Wait(entry);
            }
            else
            {
                m_toSend.Add(entry);
            }
        }

        private void Wait(Entry entry)
        {
            m_waiting.Add(entry);
            if (entry.Request.Persistent)
            {
                List<StoredRequest> stored = LoadStoredRequests();
                stored.Add(new StoredRequest
                {
                    id = entry.Id,
                    type = entry.Request.GetType().AssemblyQualifiedName,
                    json = JsonConvert.SerializeObject(entry.Request, Utils.JsonSettings)
                });
                m_persistence.Put(PersistenceWaitingRequests, stored);
            }
        }

        private HttpAnswer Send(Entry entry)
        {
            Request request = entry.Request;
            JObject envelope = new JObject();
            envelope["applicationId"] = m_applicationId;
            envelope["method"] = request.Method;
            envelope["endpoint"] = request.Endpoint;
            envelope["url"] = string.IsNullOrEmpty(m_apiUrl) ? string.Empty : m_apiUrl + request.Endpoint;
            envelope["requestId"] = entry.Id;
            envelope["userId"] = UserId;
            envelope["session"] = Session;
            envelope["version"] = Version;
            envelope["locale"] = Locale;
            envelope["deviceModel"] = DeviceModel;
            envelope["osVersion"] = OSVersion;
            envelope["platform"] = Platform;
            envelope["userAgent"] = UserAgent;
            envelope["body"] = request.GetBody() ?? new JObject();

            HttpCall call = new HttpCall
            {
                Url = (string)envelope["url"],
                Method = request.Method,
                Json = envelope.ToString(Formatting.None)
            };
            try
            {
                return m_executor.Execute(call);
            }
            catch (Exception e)
            {
                return new HttpAnswer { NetworkError = e.Message };
            }
        }

        private void Deliver(Entry entry, HttpAnswer answer)
        {
            Response response = null;
            Error error = null;

            if (answer == null || answer.NetworkError != null || answer.Json == null)
            {
                error = new Error(answer != null && answer.NetworkError != null ? answer.NetworkError : "no answer");
                if (entry.Request.Persistent)
                {
                    // Kept for the next login; its callback has had its answer already.
                    Wait(new Entry { Id = entry.Id, Request = entry.Request, ParseType = entry.ParseType });
                }
            }
            else
            {
                try
                {
                    JObject envelope = JObject.Parse(answer.Json);
                    if (envelope.Value<bool?>("forceUpgrade") == true)
                    {
                        RaiseForceUpgrade();
                    }
                    int status = envelope.Value<int?>("status") ?? 200;
                    if (status >= 200 && status < 300)
                    {
                        JToken body = envelope["body"];
                        if (body == null || body.Type == JTokenType.Null)
                        {
                            response = (Response)Activator.CreateInstance(entry.ParseType);
                        }
                        else
                        {
                            response = (Response)body.ToObject(entry.ParseType, JsonSerializer.Create(Utils.JsonSettings));
                        }
                    }
                    else
                    {
                        error = new ServerError(status, envelope.Value<string>("error"));
                    }
                }
                catch (Exception e)
                {
                    response = null;
                    error = new Error("bad answer to " + entry.Request.Endpoint + ": " + e.Message);
                }
            }

            if (error != null)
            {
                UnityEngine.Debug.Log("QueueExecutor: " + entry.Request.GetType().Name + " failed: " + error);
            }

            // The callback first: listeners read what it stored (the commerce details, for one).
            if (entry.Callback != null)
            {
                try
                {
                    entry.Callback(response, error);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e.ToString());
                }
            }

            if (error == null)
            {
                NotifyListeners(entry.Request.GetType(), response);
            }
        }

        private void NotifyListeners(Type requestType, Response response)
        {
            List<Listener> listeners = m_listeners.Where(l => l.RequestTypes.Any(t => t.IsAssignableFrom(requestType))).ToList();
            foreach (Listener listener in listeners)
            {
                try
                {
                    listener.Handler(requestType, response);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e.ToString());
                }
            }
        }

        /// <summary>
        /// Each handler hears it once, also a handler added after the first such answer.
        /// </summary>
        private void RaiseForceUpgrade()
        {
            if (ForceUpgradeReceivedEvent == null)
            {
                return;
            }
            foreach (Delegate handler in ForceUpgradeReceivedEvent.GetInvocationList())
            {
                if (m_forceUpgradeNotified.Contains(handler))
                {
                    continue;
                }
                m_forceUpgradeNotified.Add(handler);
                try
                {
                    ((Action)handler)();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e.ToString());
                }
            }
        }

        private List<StoredRequest> LoadStoredRequests()
        {
            return m_persistence.Get<List<StoredRequest>>(PersistenceWaitingRequests, null) ?? new List<StoredRequest>();
        }

        private static Request RestoreRequest(StoredRequest stored)
        {
            try
            {
                Type type = Type.GetType(stored.type, false);
                if (type == null)
                {
                    string fullName = stored.type.Split(',')[0].Trim();
                    type = AppDomain.CurrentDomain.GetAssemblies()
                        .Select(a => a.GetType(fullName, false))
                        .FirstOrDefault(t => t != null);
                }
                if (type == null || !typeof(Request).IsAssignableFrom(type))
                {
                    UnityEngine.Debug.LogWarning("QueueExecutor: dropping stored request of unknown type " + stored.type);
                    return null;
                }
                return (Request)JsonConvert.DeserializeObject(stored.json, type, Utils.JsonSettings);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("QueueExecutor: dropping unreadable stored request: " + e.Message);
                return null;
            }
        }
    }
}
