/*
 * Serializable data classes for the player's game server entry: its role list, the cookie key and
 * value that are sent as an extra request parameter, and the queue server's port and URL.
 */
using System.Collections.Generic;
using CustomLitJson;
using UnityEngine;

[System.Serializable]
public class UserGameServerInfo
{
    public List<RoleInfo> roles = new List<RoleInfo>();
    public GameServerCookie cookie;
    public QueueServerInfo queue;
}

[System.Serializable]
public class RoleInfo
{
    public string _id;
    public string name;
    public long time;
    public int lv;
}

[System.Serializable]
public class GameServerCookie
{
    public string key;
    public string val;
}

[System.Serializable]
public class QueueServerInfo
{
    public int port;
    public string url;
}
