/*
 * Needs RemoteConfManager.Conf loaded first for staticDataUrl. Each table in the reply goes to
 * StaticData.SetTable, string values as they are and objects re-serialised to JSON. Unknown table
 * names are logged and skipped there.
 */
using System.Threading.Tasks;
using CustomLitJson;
using UnityEngine;

// 远程静态数据：远程配置的 staticDataUrl 返回 {"<表名>": <行表对象> 或 "<k`v|k`v 文本>", ...}，逐表替换 StaticData
public static class RemoteStaticDataLoader
{
    public static async Task LoadAsync()
    {
        JsonData tables = await HttpUtil.RequestJson(RemoteConfManager.Stuff.Conf["staticDataUrl"].ToString());
        foreach (string name in tables.Keys)
        {
            JsonData t = tables[name];
            StaticData.Stuff.SetTable(name, t.IsString ? t.ToString() : t.ToJson());
        }
        Debug.Log("[RemoteStaticDataLoader] tables loaded: " + tables.Count);
    }
}
