// Stand-in for the AFP native banner service: no ad server, so the reply reports "NoFill" and has no texture.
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
    public static Task<APFData> RequestData()
    {
        APFData data = new APFData();
        data.raw = JsonMapper.Instance.ToObject("{\"status\":\"NoFill\"}");
        return Task.FromResult(data);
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
