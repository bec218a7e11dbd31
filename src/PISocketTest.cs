/*
 * Runs a two-stage Socket.IO exchange through the shared WebSocketManager reached via StuffObject.
 * It first connects with a host taken from the current entrance config and a stored token, then
 * emits "join" when "open" arrives. On "success" it closes that connection and connects to the
 * battle server named in the reply, registering handlers for the battle events. The session id
 * from the first connection is kept to recognise this player's "online" event, which supplies the
 * site that the roll-dice request sends. Most battle handlers only log.
 */
using SocketIO;
using System.Collections.Generic;
using UnityEngine;

public class PISocketTest : MonoBehaviour
{
    /// <summary>
    /// Session id from the first connection, set in BattleJoinSuccess and sent to the battle server
    /// as uid. BattleOnline compares incoming uids against it.
    /// </summary>
    private string sid = "";
    /// <summary>
    /// Stays -1 until an online event for this player arrives. PlayerRollDiceRequest sends it as
    /// the id, so rolling earlier sends "-1".
    /// </summary>
    private int site = -1;
    /// <summary>
    /// Set after the first join emit and never reset here, so later open events on this component
    /// do not emit join again.
    /// </summary>
    private bool isJoin = false;

    public void Connect()
    {
        string uri = "ws://{0}:{1}/socket.io/?EIO=4&transport=websocket&token={2}";
        // 地址取当前入口的配置 piSocket（host:port），令牌取 PlayerPrefs piSocketToken
        string[] addr = EntraceManager.GetConfigOfCurrentEntrace("piSocket").Split(':');
        uri = string.Format(uri, addr[0], addr[1], PlayerPrefs.GetString("piSocketToken"));
        StuffObject<WebSocketManager>.Stuff.Connect(uri);
        StuffObject<WebSocketManager>.Stuff.On("open", ScoketOpen);
        StuffObject<WebSocketManager>.Stuff.On("join", BattleJoin);
        StuffObject<WebSocketManager>.Stuff.On("success", BattleJoinSuccess);
        StuffObject<WebSocketManager>.Stuff.On("error", SocketError);
        StuffObject<WebSocketManager>.Stuff.On("leave", SocketClose);
    }

    public void Close()
    {
        StuffObject<WebSocketManager>.Stuff.Close();
    }

    public void OnDestroy()
    {
        StuffObject<WebSocketManager>.Stuff.Close();
    }

    public void ScoketOpen(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] Open received: " + e.name + " " + e.data);
        // Join is emitted only while the manager reports a connection, and at most once per
        // component.
        if (StuffObject<WebSocketManager>.Stuff.IsConnected && !isJoin)
        {
            StuffObject<WebSocketManager>.Stuff.Emit("join", 1);
            isJoin = true;
        }
    }

    public void BattleJoin(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] BattleJoin received: " + e.name + " " + e.data);
        if (e.data == null)
        {
            return;
        }
        Debug.Log("#####################################################" + "THIS: " + e.data.GetField("this").str + "#####################################################");
    }

    public void BattleJoinSuccess(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] BattleJoinSuccess received: name:" + e.name + " data:" + e.data);
        // The reply is serialised back to text and parsed with JsonUtility to read url, port and
        // id.
        BattleJoinSuccessMsg info = JsonUtility.FromJson<BattleJoinSuccessMsg>(e.data.ToString());
        if (info == null)
        {
            Debug.Log("msg is null");
            return;
        }
        else
        {
            Debug.Log("url : " + info.url + ":" + info.port);
        }
        // Read before Close and Connect, so it holds the first connection's session id that the
        // battle URI passes as uid.
        sid = StuffObject<WebSocketManager>.Stuff.sid;
        // 对战服的路径是 /socket.io/s（同 BattleManager）
        string uri = "ws://{0}:{1}/socket.io/s?EIO=4&transport=websocket&bid={2}&uid={3}";
        uri = string.Format(uri, info.url, info.port, info.id, sid);
        Debug.Log(uri);
        // Closing first moves the manager's connection over to the battle server. The battle
        // handlers are registered after the new Connect.
        StuffObject<WebSocketManager>.Stuff.Close();
        StuffObject<WebSocketManager>.Stuff.Connect(uri);
        StuffObject<WebSocketManager>.Stuff.On("online", BattleOnline);
        StuffObject<WebSocketManager>.Stuff.On("offline", BattleOffline);
        StuffObject<WebSocketManager>.Stuff.On("start", BattleStart);
        StuffObject<WebSocketManager>.Stuff.On("roll_dice", PlayerRollDiceResponse);
        StuffObject<WebSocketManager>.Stuff.On("out_home", BattleOutHome);
        StuffObject<WebSocketManager>.Stuff.On("move", BattleMove);
        StuffObject<WebSocketManager>.Stuff.On("self_way", BattleSelfway);
        StuffObject<WebSocketManager>.Stuff.On("end", BattleEnd);
        StuffObject<WebSocketManager>.Stuff.On("error", SocketError);
        StuffObject<WebSocketManager>.Stuff.On("leave", SocketClose);
    }

    private void BattleStart(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] BattleStart received: " + e.name + " " + e.data);
        if (e.data == null)
        {
            return;
        }
        Debug.Log("#####################################################" + "THIS: " + e.data.GetField("this").str + "#####################################################");
    }

    public void BattleOnline(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] BattleOnline received: " + e.name + " " + e.data);
        if (e.data == null)
        {
            return;
        }
        Debug.Log(e.data["uid"]);
        // Only the online event whose uid equals the stored sid sets site. Other players' online
        // events leave it unchanged.
        OnlineMsg info = JsonUtility.FromJson<OnlineMsg>(e.data.ToString());
        if (info.uid == sid)
        {
            site = info.site;
        }
    }

    public void BattleOffline(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] BattleOffline received: " + e.name + " " + e.data);
    }

    // battle outhome
    public void BattleOutHome(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] BattleOutHome received: " + e.name + " " + e.data);
    }

    // battle move
    public void BattleMove(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] BattleMove received: " + e.name + " " + e.data);
    }

    // battle self way
    public void BattleSelfway(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] BattleSelfway received: " + e.name + " " + e.data);
    }

    // battle end
    public void BattleEnd(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] BattleEnd received: " + e.name + " " + e.data);
    }

    public void PlayerRollDiceRequest()
    {
        string sid = StuffObject<WebSocketManager>.Stuff.sid;
        // Sent as a "message" event in which _mt names the action and id carries the site as a
        // string. The server's answer arrives through the roll_dice handler.
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("_mt", "roll_dice");
        dic.Add("id", site.ToString());
        StuffObject<WebSocketManager>.Stuff.Emit("message", new JSONObject(dic));
    }

    public void PlayerRollDiceResponse(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] PlayerRollDiceResponse received: " + e.name + " " + e.data);
        // Logs the uid and point fields of the roll reply.
        Debug.Log(e.data["uid"] + " roll " + e.data["point"]);
    }

    // 报错
    public void SocketError(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] Error received: " + e.name + " " + e.data);
    }

    // 关闭
    public void SocketClose(SocketIOEvent e)
    {
        Debug.Log("[SocketIO] Close received: " + e.name + " " + e.data);
    }
}
