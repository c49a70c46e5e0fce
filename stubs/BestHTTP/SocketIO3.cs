// Stand-in for the Best HTTP asset's Socket.IO 3/4 client (namespaces BestHTTP.SocketIO3 and
// BestHTTP.SocketIO3.Events), replacing its API with a thin layer that hands on to the NuGet package
// SocketIOClient 4.0.5. Like Best HTTP, every callback runs on the main (player loop) thread: the
// library's thread-pool callbacks are queued with UnityEngine.EngineHost.Post.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Threading.Tasks;
using BestHTTP.SocketIO3.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlatformSupport.Collections.ObjectModel;
using SocketIOClient;
using UnityEngine;

namespace BestHTTP.SocketIO3.Events
{
    /// <summary>Payload of the Connect event.</summary>
    public class ConnectResponse
    {
        public string sid;
    }
}

namespace BestHTTP.SocketIO3
{
    public enum SocketIOEventTypes
    {
        Unknown = -1,
        Connect = 0,
        Disconnect = 1,
        Event = 2,
        Ack = 3,
        Error = 4,
        BinaryEvent = 5,
        BinaryAck = 6
    }

    /// <summary>Payload of the Error event.</summary>
    public class Error
    {
        public string message;

        public Error(string message)
        {
            this.message = message;
        }

        public override string ToString()
        {
            return message;
        }
    }

    public class SocketOptions
    {
        public TimeSpan Timeout = TimeSpan.FromSeconds(20);
        /// <summary>Kept for the callers; the library's own reconnection is always off here.</summary>
        public bool Reconnection = true;
        public bool AutoConnect = true;
        public TimeSpan ReconnectionDelayMax = TimeSpan.FromSeconds(5);
        /// <summary>The query goes with the handshake only, which is what SocketIOClient does anyway.</summary>
        public bool QueryParamsOnlyForHandshake;
        public ObservableDictionary<string, string> AdditionalQueryParams;
    }

    public class SocketManager
    {
        public Socket Socket { get; }

        internal readonly SocketIOClient.SocketIO client;
        /// <summary>Set by Close; library events that arrive later are ignored.</summary>
        internal volatile bool closed;
        private readonly object sendLock = new object();
        private Task sendChain = Task.CompletedTask;

        public SocketManager(Uri uri, SocketOptions options = null)
        {
            options = options ?? new SocketOptions();
            // SocketIOClient reads the Uri path as the namespace, so the path goes into Options.Path.
            string path = uri.AbsolutePath.TrimEnd('/');
            var clientOptions = new SocketIOOptions
            {
                Path = path.Length > 0 ? path : "/socket.io",
                Query = new NameValueCollection(),
                ConnectionTimeout = options.Timeout,
                Reconnection = false,
                EIO = SocketIOClient.Common.EngineIO.V4
            };
            if (options.AdditionalQueryParams != null)
            {
                foreach (KeyValuePair<string, string> pair in options.AdditionalQueryParams)
                {
                    clientOptions.Query.Add(pair.Key, pair.Value);
                }
            }
            client = new SocketIOClient.SocketIO(new Uri(uri.GetLeftPart(UriPartial.Authority)), clientOptions, null);
            Socket = new Socket(this);

            client.OnConnected += (sender, e) =>
            {
                string id = client.Id;
                EngineHost.Post(() => Socket.OnConnected(id));
            };
            client.OnDisconnected += (sender, reason) => EngineHost.Post(() => Socket.OnDisconnected());
            client.OnError += (sender, message) => EngineHost.Post(() => Socket.OnError(message));

            if (options.AutoConnect)
            {
                Open();
            }
        }

        /// <summary>
        /// Starts connecting and returns at once; a failure raises the Error event. The connect is
        /// queued with the sends, so a Close made while connecting disconnects after it.
        /// </summary>
        public void Open()
        {
            // Library calls run on the thread pool, away from the loop's SynchronizationContext.
            Send(() => client.ConnectAsync().ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    string message = t.Exception.GetBaseException().Message;
                    EngineHost.Post(() => Socket.OnError(message));
                }
            }, TaskScheduler.Default));
        }

        /// <summary>
        /// Closes the connection. On an open socket the Disconnect callback runs at once (the game
        /// starts its own reconnect from it); then this manager's handlers are dropped.
        /// </summary>
        public void Close()
        {
            if (closed)
            {
                return;
            }
            Socket.OnDisconnected();
            if (closed)
            {
                // The Disconnect callback closed this manager already.
                return;
            }
            closed = true;
            Socket.ClearHandlers();
            Send(() => client.DisconnectAsync()).ContinueWith(t => client.Dispose(), TaskScheduler.Default);
        }

        /// <summary>Runs library sends one after another, in call order, on the thread pool.</summary>
        internal Task Send(Func<Task> send)
        {
            lock (sendLock)
            {
                sendChain = sendChain.ContinueWith(t => send(), TaskScheduler.Default).Unwrap()
                    .ContinueWith(t =>
                    {
                        if (t.IsFaulted)
                        {
                            Console.Error.WriteLine("SocketIO send failed: " + t.Exception.GetBaseException().Message);
                        }
                    }, TaskScheduler.Default);
                return sendChain;
            }
        }
    }

    public class Socket
    {
        private readonly SocketManager manager;
        private readonly Dictionary<SocketIOEventTypes, List<Action<object>>> typeHandlers = new Dictionary<SocketIOEventTypes, List<Action<object>>>();
        private readonly Dictionary<string, List<Action<JToken>>> eventHandlers = new Dictionary<string, List<Action<JToken>>>();

        /// <summary>True from the Connect callback until the Disconnect callback; set on the loop thread.</summary>
        public bool IsOpen { get; private set; }
        public string Id { get; private set; }

        internal Socket(SocketManager manager)
        {
            this.manager = manager;
        }

        public void On(SocketIOEventTypes eventType, Action callback)
        {
            AddTypeHandler(eventType, o => callback());
        }

        public void On<T>(SocketIOEventTypes eventType, Action<T> callback)
        {
            AddTypeHandler(eventType, o => callback(o is T value ? value : default));
        }

        /// <summary>
        /// Named server event. The callback gets the first payload argument as a Newtonsoft JToken
        /// (for T = object or JToken), as a string (T = string) or converted to T; events without
        /// an argument are skipped.
        /// </summary>
        public void On<T>(string eventName, Action<T> callback)
        {
            if (!eventHandlers.TryGetValue(eventName, out List<Action<JToken>> list))
            {
                list = new List<Action<JToken>>();
                eventHandlers[eventName] = list;
                manager.client.On(eventName, context =>
                {
                    string raw = context.RawText;
                    EngineHost.Post(() => OnEvent(eventName, raw));
                    return Task.CompletedTask;
                });
            }
            list.Add(token => callback(Convert<T>(token)));
        }

        /// <summary>Sends the event with the given arguments (one decoded JSON object for the game), in call order.</summary>
        public Socket Emit(string eventName, params object[] args)
        {
            manager.Send(() => manager.client.EmitAsync(eventName, args ?? new object[] { null }));
            return this;
        }

        internal void OnConnected(string id)
        {
            if (manager.closed)
            {
                return;
            }
            IsOpen = true;
            Id = id;
            Raise(SocketIOEventTypes.Connect, new ConnectResponse { sid = id });
        }

        internal void OnDisconnected()
        {
            if (manager.closed || !IsOpen)
            {
                return;
            }
            IsOpen = false;
            Id = null;
            Raise(SocketIOEventTypes.Disconnect, null);
        }

        internal void OnError(string message)
        {
            if (!manager.closed)
            {
                Raise(SocketIOEventTypes.Error, new Error(message));
            }
        }

        internal void ClearHandlers()
        {
            typeHandlers.Clear();
            eventHandlers.Clear();
        }

        private void OnEvent(string eventName, string raw)
        {
            if (manager.closed || !eventHandlers.TryGetValue(eventName, out List<Action<JToken>> list))
            {
                return;
            }
            // RawText is the packet array [name, arg0, ...]; dates stay text, as the server sent them.
            var reader = new JsonTextReader(new StringReader(raw)) { DateParseHandling = DateParseHandling.None };
            JArray packet = (JArray)JToken.ReadFrom(reader);
            if (packet.Count < 2)
            {
                return;
            }
            foreach (Action<JToken> handler in list.ToArray())
            {
                handler(packet[1]);
            }
        }

        private void AddTypeHandler(SocketIOEventTypes eventType, Action<object> handler)
        {
            if (!typeHandlers.TryGetValue(eventType, out List<Action<object>> list))
            {
                list = new List<Action<object>>();
                typeHandlers[eventType] = list;
            }
            list.Add(handler);
        }

        private void Raise(SocketIOEventTypes eventType, object payload)
        {
            if (typeHandlers.TryGetValue(eventType, out List<Action<object>> list))
            {
                foreach (Action<object> handler in list.ToArray())
                {
                    handler(payload);
                }
            }
        }

        private static T Convert<T>(JToken token)
        {
            if (token is T same)
            {
                return same;
            }
            if (typeof(T) == typeof(string))
            {
                object text = token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
                return (T)text;
            }
            return token.ToObject<T>();
        }
    }
}
