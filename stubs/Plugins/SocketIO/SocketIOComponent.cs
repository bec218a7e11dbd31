// Stands in for the Socket.IO asset's SocketIOComponent and SocketIOEvent, over the SocketIOClient package (Engine.IO 4, websocket).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using SocketIOClient;
using SocketIOClient.Common;
using UnityEngine;

namespace SocketIO
{
    public class SocketIOEvent
    {
        public string name;
        public JSONObject data;

        public SocketIOEvent(string name, JSONObject data = null)
        {
            this.name = name;
            this.data = data;
        }
    }

    public class SocketIOComponent : MonoBehaviour
    {
        public string url = "ws://127.0.0.1:4567/socket.io/?EIO=4&transport=websocket";

        SocketIOClient.SocketIO client;
        Task sending = Task.CompletedTask;
        // Filled on socket threads; an event tagged with a replaced client is dropped, a null tag is always handed on.
        readonly ConcurrentQueue<KeyValuePair<object, SocketIOEvent>> queue = new ConcurrentQueue<KeyValuePair<object, SocketIOEvent>>();
        readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();

        public bool IsConnected { get { return client != null && client.Connected; } }
        public string sid { get { return client == null ? null : client.Id; } }

        // Scheme, host, port, path and query (less EIO and transport, which the client adds) come from url.
        // Events still pending from an earlier connection are dropped.
        public void Connect()
        {
            Close();
            queue.Clear();
            Uri u = new Uri(url);
            NameValueCollection query = new NameValueCollection();
            foreach (string part in u.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = part.Split('=', 2);
                string key = Uri.UnescapeDataString(kv[0]);
                if (key != "EIO" && key != "transport") query[key] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
            }
            // Reconnection is off, so if the link drops it stays closed until Connect is called
            // again, unlike the asset, which keeps reconnecting until Close.
            SocketIOOptions options = new SocketIOOptions
            {
                Path = u.AbsolutePath.TrimEnd('/'),
                Query = query,
                EIO = EngineIO.V4,
                Transport = TransportProtocol.WebSocket,
                AutoUpgrade = false,
                Reconnection = false,
            };
            string scheme = u.Scheme == "wss" || u.Scheme == "https" ? "https" : "http";
            SocketIOClient.SocketIO c = new SocketIOClient.SocketIO(new Uri(scheme + "://" + u.Authority), options, null);
            client = c;
            c.OnConnected += (s, e) => Enqueue(c, "open", null);
            c.OnDisconnected += (s, reason) => Enqueue(c, "close", JSONObject.StringObject(reason));
            c.OnError += (s, err) => Enqueue(c, "error", JSONObject.StringObject(err));
            c.OnAny((ev, ctx) =>
            {
                JSONObject args = JSONObject.Create(ctx.RawText); // [name, data...]
                Enqueue(c, ev, args.Count > 1 ? args.list[1] : null);
                return Task.CompletedTask;
            });
            sending = Task.CompletedTask;
            sending = Run(c, c.ConnectAsync);
        }

        // Ends the connection after what was emitted before; "close" follows in the next Update if it was open.
        public void Close()
        {
            SocketIOClient.SocketIO c = client;
            if (c == null) return;
            client = null;
            if (c.Connected) Enqueue(null, "close", null);
            sending = Run(c, async () =>
            {
                await c.DisconnectAsync();
                c.Dispose();
            });
        }

        public void On(string ev, Action<SocketIOEvent> callback)
        {
            if (!handlers.TryGetValue(ev, out List<Action<SocketIOEvent>> list)) handlers[ev] = list = new List<Action<SocketIOEvent>>();
            list.Add(callback);
        }

        public void Off(string ev, Action<SocketIOEvent> callback)
        {
            if (handlers.TryGetValue(ev, out List<Action<SocketIOEvent>> list)) list.Remove(callback);
        }

        public void Emit(string ev) { Send(ev, null); }
        public void Emit(string ev, JSONObject data) { Send(ev, data); }

        // Dropped when not connected, as the asset did; otherwise sent in order.
        void Send(string ev, JSONObject data)
        {
            SocketIOClient.SocketIO c = client;
            if (c == null || !c.Connected) return;
            object[] args = data == null ? new object[0] : new object[] { JsonNode.Parse(data.ToString()) };
            sending = Run(c, () => c.EmitAsync(ev, args));
        }

        Task Run(SocketIOClient.SocketIO c, Func<Task> work)
        {
            return sending.ContinueWith(async _ =>
            {
                try { await work(); }
                catch (Exception e) { Enqueue(c, "error", JSONObject.StringObject(e.Message)); }
            }, TaskScheduler.Default).Unwrap();
        }

        void Enqueue(object tag, string name, JSONObject data)
        {
            queue.Enqueue(new KeyValuePair<object, SocketIOEvent>(tag, new SocketIOEvent(name, data)));
        }

        void Update()
        {
            while (queue.TryDequeue(out KeyValuePair<object, SocketIOEvent> item))
            {
                if (item.Key != null && item.Key != client) continue;
                if (!handlers.TryGetValue(item.Value.name, out List<Action<SocketIOEvent>> list)) continue;
                foreach (Action<SocketIOEvent> h in list.ToArray()) h(item.Value);
            }
        }

        void OnDestroy()
        {
            Close();
        }
    }
}
