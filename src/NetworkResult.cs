/*
 * Holds the parsed reply envelope. NetworkManager fills NetMsg with ret and cache as raw JsonData
 * and wraps it in NetworkResult for the predeal handler.
 */
using CustomLitJson;

namespace Stuff.GameFramework.Network
{
    // 服务器回复的信封：code 为 0 表示成功，err 为错误码（本地化键），time 为服务器毫秒时间
    public class NetMsg<T>
    {
        public int code;
        public string err;
        public T ret;
        public long time;
        public JsonData cache;
    }

    // 一次成功请求的结果，交给 requestSuccessPredealHandler 预处理
    public class NetworkResult
    {
        public NetMsg<JsonData> msgWithRetTypeIsJsonData;
    }
}
