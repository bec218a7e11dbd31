using System;
using System.Threading.Tasks;
using CustomLitJson;
using UnityEngine;
using UnityEngine.Networking;

// 远程静态数据：远程配置的 staticDataUrl 返回 {"<表名>": <行表对象> 或 "<k`v|k`v 文本>", ...}，逐表替换 StaticData
public static class RemoteStaticDataLoader
{
    public static async Task LoadAsync()
    {
        string url = RemoteConfManager.Stuff.Conf["staticDataUrl"].ToString();
        var tcs = new TaskCompletionSource<string>();
        var www = UnityWebRequest.Get(url);
        www.SendWebRequest().completed += op =>
        {
            if (www.isNetworkError || www.isHttpError)
            {
                tcs.SetException(new Exception("[RemoteStaticDataLoader] http error: " + url));
            }
            else
            {
                tcs.SetResult(www.downloadHandler.text);
            }
            www.Dispose();
        };
        JsonData tables = JsonMapper.Instance.ToObject(await tcs.Task);
        foreach (string name in tables.Keys)
        {
            JsonData t = tables[name];
            StaticData.Stuff.SetTable(name, t.IsString ? t.ToString() : t.ToJson());
        }
        Debug.Log("[RemoteStaticDataLoader] tables loaded: " + tables.Count);
    }
}
