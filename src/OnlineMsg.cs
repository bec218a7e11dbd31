/*
 * Small message payloads for connection, room membership, dice rolls and moves; each one is a
 * plain holder of public fields, and MoveMsg nests a list of per-move events.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConnectOpenMsg
{
    public string sid = "";
}
public class OnlineMsg
{
    public string uid;
    public int site;
}
public class OffLineMsg
{
    public string uid;
    public int disconnectTime;
}

public class StartMsg
{
    public string uid;
}

public class LeaveMsg
{
    public string uid;
    public string master;
}

public class RoomInfoMsg
{
    public List<PlayerInfo> player = new List<PlayerInfo>();
}

public class RoomCreateJoinMsg
{
    public string id;
    public int type;
}

public class RollMsg
{
    public string uid;
    public int point;
}
/// <summary>
/// Has no fields, so only the arrival of this message carries information.
/// </summary>
public class OutHomeMsg
{

}
public class MoveEventMsg
{
    public string uid;
    public int p;   // 要从当前位置移动的点数
    public int type;    //事件结果类型，0正常 1比子 2进入有效区 10游戏结束
    public string planeId;  //棋子id
}

public class MoveMsg
{
    public List<MoveEventMsg> ret = new List<MoveEventMsg>();
}

public class OfflineMsg
{
    public string uid;
    public int disconnectTime;
}

/// <summary>
/// Wraps a join result under a field named success.
/// </summary>
public class TestBattleJoin
{
    public BattleJoinSuccessMsg success;
}
