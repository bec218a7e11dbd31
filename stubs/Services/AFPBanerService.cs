// Stand-in for the AFP native banner service: the reply comes from the URL in the setting AFP_AD_URL (env), its creative
// from the reply's image URL; without the setting the reply reports "NoFill" and has no texture.
using System.Threading.Tasks;
using CustomLitJson;
using UnityEngine;

public class APFData
{
    public JsonData raw;
    public Texture2D texture;
}

public static class AFPBanerService
{
    public static async Task<APFData> RequestData()
    {
        APFData data = new APFData();
        string url = System.Environment.GetEnvironmentVariable("AFP_AD_URL");
        if (string.IsNullOrEmpty(url))
        {
            data.raw = JsonMapper.Instance.ToObject("{\"status\":\"NoFill\"}");
            return data;
        }
        data.raw = await HttpUtil.RequestJson(url);
        if (data.raw["status"].ToString() == "Ok")
        {
            JsonData img = data.raw["data"]["plcmts"][0]["ads"][0]["adm"]["native"]["assets"][0]["img"];
            data.texture = await HttpUtil.RequestTextureAsync(img["url"].ToString());
        }
        return data;
    }
}

public static class AFPUtil
{
    // 追踪链接中的宏：时间戳
    public static string FillURL(string url)
    {
        return url.Replace("${TIMESTAMP}", System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString());
    }
}
