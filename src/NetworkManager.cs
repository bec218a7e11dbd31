/*
 * Registers each command by id with a url and a block flag. A request copies the parameters, lets
 * addExtraParamHandler add to them, builds a GET url and returns a task completed from the reply.
 * Transport or HTTP failures park the request in the suspended list and leave its task pending
 * until it is reposted or disposed. A non-zero code fails the task with NetworkException. On
 * success the predeal handler sees the whole envelope before the task completes with ret as JSON
 * text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomLitJson;
using Stuff.GameFramework.Network;
using UnityEngine;
using UnityEngine.Networking;

public class NetworkCommandInfo
{
    public string url;
    public bool isBlock;
}

// HTTP 命令：按 id 取注册的 url，GET 请求，回复为 {"code","err","ret","time","cache"}
public class NetworkManager : StuffObject<NetworkManager>
{
    // 与 GameNetwork 注册的 id 一致
    public enum msgTypes
    {
        GameCommand = 122,              // /active/worldCruise/share（id=3 分享，id=4 看广告）
        WcPlay = 123,                   // /active/worldCruise/submit
        CrazyTreasureReFund = 129,      // /treasure/cancel
        CrazyTreasureRecordList = 130,  // /treasure/record
    }

    public event Action<NetworkResult> requestSuccessPredealHandler;
    public event Action anyRequestSuspendCallback;
    public event Action<Dictionary<string, string>> addExtraParamHandler;
    public event Action<bool> blockInputHandler;

    private class Request
    {
        public NetworkCommandInfo info;
        public string url;
        /// <summary>
        /// Each request owns one completion source, and reposting reuses it, so the caller's await
        /// spans every retry.
        /// </summary>
        public TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();
    }

    private Dictionary<int, NetworkCommandInfo> commands = new Dictionary<int, NetworkCommandInfo>();
    private List<Request> suspended = new List<Request>();
    private int blockCount;

    public void RegisterCommand(int id, NetworkCommandInfo info)
    {
        commands[id] = info;
    }

    public async Task<T> RequestMustSuccessAsync<T>(int cmd, Dictionary<string, string> param, string branch = null)
    {
        string ret = await RequestAsync(cmd, param);
        return JsonMapperHelper.ToObject<T>(ret);
    }

    public async Task RequestMustSuccessAsync(int cmd, Dictionary<string, string> param, string branch = null)
    {
        await RequestAsync(cmd, param);
    }

    // 返回 ret 的 JSON 文本
    private Task<string> RequestAsync(int cmd, Dictionary<string, string> param)
    {
        NetworkCommandInfo info;
        if (!commands.TryGetValue(cmd, out info))
        {
            // RequestAsync is not async, so this throws at the call; the awaiting wrappers turn it
            // into a faulted task for their caller.
            throw new Exception("[NetworkManager] command not registered: " + cmd);
        }
        // The caller's dictionary is copied, so extra parameters added by the handler never appear
        // in it.
        var p = param == null ? new Dictionary<string, string>() : new Dictionary<string, string>(param);
        addExtraParamHandler?.Invoke(p);
        var req = new Request { info = info, url = HttpUtil.MakeGetUrl(info.url, p) };
        Send(req);
        return req.tcs.Task;
    }

    private void Send(Request req)
    {
        Block(req, true);
        var www = UnityWebRequest.Get(req.url);
        www.SendWebRequest().completed += op => OnReply(req, www);
    }

    private void OnReply(Request req, UnityWebRequest www)
    {
        Block(req, false);
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log("[NetworkManager] request suspended: " + req.url + " " + www.error);
            www.Dispose();
            // The task is left unfinished here. It completes only after RepostAllSuspendedRequest
            // gets a reply, or when DisposeAllSuspendedReqeust fails it.
            suspended.Add(req);
            anyRequestSuspendCallback?.Invoke();
            return;
        }
        string text = www.downloadHandler.text;
        www.Dispose();
        try
        {
            JsonData env = JsonMapper.Instance.ToObject(text);
            int code = (int)env["code"];
            if (code != 0)
            {
                // The error text is the err field when present, else the numeric code; for
                // example, code 5 without err fails with a NetworkException whose message is 5.
                req.tcs.SetException(new NetworkException(Get(env, "err") == null ? code.ToString() : env["err"].ToString()));
                return;
            }
            var msg = new NetMsg<JsonData>();
            msg.code = code;
            msg.err = "";
            msg.ret = Get(env, "ret");
            msg.time = Get(env, "time") == null ? 0 : (long)env["time"];
            msg.cache = Get(env, "cache");
            // The predeal handler runs before the task is completed, so whatever it applies from
            // the cache is in place when the awaiting caller continues.
            requestSuccessPredealHandler?.Invoke(new NetworkResult { msgWithRetTypeIsJsonData = msg });
            req.tcs.SetResult(msg.ret == null ? "null" : msg.ret.ToJson());
        }
        catch (Exception e)
        {
            // A malformed reply or a throwing handler fails the task instead of leaving it
            // pending.
            req.tcs.TrySetException(e);
        }
    }

    private static JsonData Get(JsonData env, string key)
    {
        return env.ContainsKey(key) ? env[key] : null;
    }

    // 阻塞输入按请求计数：第一个开始时 true，最后一个结束时 false
    private void Block(Request req, bool on)
    {
        if (!req.info.isBlock)
        {
            return;
        }
        // Only blocking commands are counted. For example, two overlapping blocking requests raise
        // true once when the first starts and false once when the second ends.
        if (on && blockCount++ == 0)
        {
            blockInputHandler?.Invoke(true);
        }
        else if (!on && --blockCount == 0)
        {
            blockInputHandler?.Invoke(false);
        }
    }

    public void RepostAllSuspendedRequest()
    {
        // Clearing before resending lets a request that fails again be parked anew without being
        // sent twice.
        var list = new List<Request>(suspended);
        suspended.Clear();
        foreach (var req in list)
        {
            Send(req);
        }
    }

    public void DisposeAllSuspendedReqeust()
    {
        var list = new List<Request>(suspended);
        suspended.Clear();
        foreach (var req in list)
        {
            req.tcs.TrySetException(new SilentException("request disposed: " + req.url));
        }
    }
}
