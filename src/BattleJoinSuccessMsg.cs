/*
 * Plain data holder for a battle join result: the room address and port, plus the joined players.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleJoinSuccessMsg
{
    public string id;   // room id
    public string type;
    public string url;
    public int port;       //端口号
    public List<PlayerInfo> player = new List<PlayerInfo>();
}
