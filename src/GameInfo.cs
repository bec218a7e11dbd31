/*
 * UpdateData takes the cache object from a reply and merges its role and daily sections field by
 * field into the existing objects. It hands the item section to ItemManager and then raises
 * dataUpdated. Clean resets everything on logout.
 */
using System;
using CustomLitJson;

// 已登录玩家的数据：每次成功回复的 cache 合并进来（"role"、"item"、"daily"）
public class GameInfo : StuffObject<GameInfo>
{
    public RoleData roleData;
    public ItemManager itemManager = new ItemManager();
    public DailyManager dailyManager = new DailyManager();
    public GameServerInfo loginedGameServerInfo;
    public UserGameServerInfo userGameServerInfo;

    public event Action dataUpdated;

    public void UpdateData(JsonData cache)
    {
        // A null, non-object or empty cache returns before anything is merged or any event is
        // raised.
        if (cache == null || !cache.IsObject || cache.Count == 0)
        {
            return;
        }
        if (cache.ContainsKey("role") && cache["role"] != null)
        {
            // roleData is null after Clean, so the first role section received afterwards creates
            // a new object.
            if (roleData == null)
            {
                roleData = new RoleData();
            }
            Merge(roleData, cache["role"]);
        }
        if (cache.ContainsKey("item") && cache["item"] != null)
        {
            itemManager.Update(cache["item"]);
        }
        if (cache.ContainsKey("daily") && cache["daily"] != null)
        {
            Merge(dailyManager.Today, cache["daily"]);
        }
        dataUpdated?.Invoke();
    }

    // 按字段名写入 JSON 中出现的键
    private static void Merge(object target, JsonData data)
    {
        foreach (string key in data.Keys)
        {
            // Keys with no matching public field are skipped. Fields absent from the JSON keep
            // their old values, so a partial update leaves the rest of the object as it was.
            var field = target.GetType().GetField(key);
            if (field != null)
            {
                field.SetValue(target, JsonUtil.JsonDataToObject(field.FieldType, data[key]));
            }
        }
    }

    // 登出时清空
    public void Clean()
    {
        roleData = null;
        itemManager = new ItemManager();
        dailyManager = new DailyManager();
        loginedGameServerInfo = null;
        userGameServerInfo = null;
    }
}
