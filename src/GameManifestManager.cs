/*
 * The manifest is loaded and flattened lazily on the first Get, and later calls only look up the
 * dictionary. If the file is missing, an error is logged once and every lookup returns its
 * default.
 */
using System.Collections.Generic;
using CustomLitJson;
using UnityEngine;

// 读取 Resources/game-manifest.json，嵌套对象展开为点分键，如 "entrace.list"、"production.platform"
public static class GameManifestManager
{
    private static Dictionary<string, string> values;

    public static string Get(string key)
    {
        return Get(key, null);
    }

    public static string Get(string key, string def)
    {
        if (values == null)
        {
            values = new Dictionary<string, string>();
            TextAsset asset = Resources.Load<TextAsset>("game-manifest");
            if (asset == null)
            {
                Debug.LogError("[GameManifestManager] game-manifest.json not found");
            }
            else
            {
                Flatten("", JsonMapper.Instance.ToObject(asset.text));
            }
        }
        string v;
        return values.TryGetValue(key, out v) ? v : def;
    }

    private static void Flatten(string prefix, JsonData data)
    {
        if (data == null)
        {
            return;
        }
        if (data.IsObject)
        {
            foreach (string k in data.Keys)
            {
                Flatten(prefix + k + ".", data[k]);
            }
            return;
        }
        // Non-object values, including arrays, are stored as their text under the prefix minus its
        // trailing dot. For example, {"production":{"platform":"x"}} gives the key
        // production.platform with the value x.
        values[prefix.TrimEnd('.')] = data.ToString();
    }
}
