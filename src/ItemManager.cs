/*
 * Keeps items in a dictionary by id, each entry replaced whole by every Update from the server's
 * item object. Coin, SCoin and Card are count lookups that return 0 for an item not held.
 */
using System.Collections.Generic;
using CustomLitJson;

public class ItemInfo
{
    public int id;
    public int val;
}

// 道具：11001 金币，11002 筹码，11003 兑换券
public class ItemManager
{
    private Dictionary<int, ItemInfo> items = new Dictionary<int, ItemInfo>();

    public int Coin
    {
        get { return GetItemCount(11001); }
    }

    public int SCoin
    {
        get { return GetItemCount(11002); }
    }

    public int Card
    {
        get { return GetItemCount(11003); }
    }

    public int GetItemCount(int id)
    {
        ItemInfo info;
        return items.TryGetValue(id, out info) ? info.val : 0;
    }

    // 持有的体力类道具（如抽奖次数），没有时为 null
    public ItemInfo GetPower(int itemId, RoleData role)
    {
        ItemInfo info;
        return items.TryGetValue(itemId, out info) ? info : null;
    }

    // {"11001":{"id":11001,"val":100},...}
    public void Update(JsonData data)
    {
        foreach (string key in data.Keys)
        {
            var info = JsonUtil.JsonDataToObject(typeof(ItemInfo), data[key]) as ItemInfo;
            if (info != null)
            {
                // The JSON key, not the id inside the object, decides the slot, and int.Parse
                // throws on a non-numeric key. Items missing from a later update are kept.
                items[int.Parse(key)] = info;
            }
        }
    }
}
