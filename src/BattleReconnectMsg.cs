/*
 * Data holders for a battle's restored state: the room holds users keyed by uid, each user holds
 * pieces keyed by string id, and each piece can turn its stored address into a position based on
 * its owner's seat.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattlePlaneMsg
{
    public int site;
    public int type;
    public int true_address;
    public int userSite;

    /// <summary>
    /// Seat 1 keeps true_address as is; seat 3 shifts it by 26 with wrap-around, so 10 becomes 36
    /// and 30 becomes 4; any other seat gives 0.
    /// </summary>
    public int PiecePos
    {
        get
        {
            if (userSite == 1)
            {
                return true_address;
            }

            if (userSite == 3)
            {
                if (true_address < 26)
                {
                    return true_address + 26;
                }

                return true_address - 26;
            }
            return 0;
        }

    }
}

public class BattleUserMsg
{
    public string uid;
    public string name;
    public string icon;
    public int site;
    public int disconnectTime;
    public int killNumber;
    public int killed;
    public int maxPoint;
    public int face;
    public int result;
    public Dictionary<string, BattlePlaneMsg> plane = new Dictionary<string, BattlePlaneMsg>();
}

public class BattleReconnectMsg
{
    public string uid;  // 房间uid
    public int time;    // 当前剩余时间
    public int nextPlayer;  // 1是当前用户 2是对手
    public Dictionary<string, BattleUserMsg> user = new Dictionary<string, BattleUserMsg>();    // 用户uid为键
}
