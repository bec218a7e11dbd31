/*
 * Wraps one SocketIOComponent on the manager's object, reused across connections, and records
 * every handler passed to On so Close can detach them. Because Connect calls Close first, handlers
 * must be registered after Connect: calling On and then Connect drops the earlier handler.
 */
using System;
using System.Collections.Generic;
using SocketIO;

// Socket.IO 连接：一次一个连接，Close 关闭并移除之前注册的全部事件处理
public class WebSocketManager : StuffObject<WebSocketManager>
{
    private SocketIOComponent socket;
    private List<KeyValuePair<string, Action<SocketIOEvent>>> handlers = new List<KeyValuePair<string, Action<SocketIOEvent>>>();

    public bool IsConnected
    {
        get { return socket != null && socket.IsConnected; }
    }

    public string sid
    {
        get { return socket == null ? null : socket.sid; }
    }

    public void Connect(string url)
    {
        Close();
        if (socket == null)
        {
            // On can add the component before any Connect, and Connect then reuses it.
            socket = gameObject.AddComponent<SocketIOComponent>();
        }
        socket.url = url;
        socket.Connect();
    }

    public void On(string ev, Action<SocketIOEvent> callback)
    {
        if (socket == null)
        {
            socket = gameObject.AddComponent<SocketIOComponent>();
        }
        handlers.Add(new KeyValuePair<string, Action<SocketIOEvent>>(ev, callback));
        socket.On(ev, callback);
    }

    public void Emit(string ev)
    {
        // Emits made while disconnected are dropped without error or queueing.
        if (IsConnected)
        {
            socket.Emit(ev);
        }
    }

    public void Emit(string ev, int data)
    {
        // The number goes through its decimal text, so 5 is passed to JSONObject.Create as "5".
        Emit(ev, JSONObject.Create(data.ToString()));
    }

    public void Emit(string ev, JSONObject data)
    {
        if (IsConnected)
        {
            socket.Emit(ev, data);
        }
    }

    public void Close()
    {
        if (socket == null)
        {
            return;
        }
        foreach (var h in handlers)
        {
            socket.Off(h.Key, h.Value);
        }
        handlers.Clear();
        socket.Close();
    }
}
