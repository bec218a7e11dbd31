/*
 * Wraps UnityWebRequest GET calls in Tasks and builds GET URLs by merging parameters into a query
 * string. Each request method completes a TaskCompletionSource inside the operation's completed
 * event, so callers can await a decoded texture or parsed JSON. HTTP and network errors fault the
 * task, and the request is disposed once the result or exception has been set.
 */
using CustomLitJson;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

public static class HttpUtil
{
    // http请求，返回texture2d
    public static Task<Texture2D> RequestTextureAsync(string url)
    {
        // The task finishes only inside the completed callback, so awaiting it resumes after Unity
        // has finished the download.
        var tcs = new TaskCompletionSource<Texture2D>();
        var webRequest = UnityWebRequest.Get(url);
        webRequest.SendWebRequest().completed += (a) =>
        {
            if (webRequest.isHttpError || webRequest.isNetworkError)
            {
                tcs.SetException(new Exception("http error"));
            }
            else
            {
                var data = webRequest.downloadHandler.data;
                // The 2x2 size is a starting size only, because LoadImage resizes the texture to
                // the decoded image.
                var texture = new Texture2D(2, 2);
                texture.LoadImage(data);
                tcs.SetResult(texture);
            }
            webRequest.Dispose();
        };
        return tcs.Task;

    }

    // http请求，返回json data
    public static Task<JsonData> RequestJson(string url)
    {
        Debug.Log("[HttpUtil] RequestJson: " + url);
        var tcs = new TaskCompletionSource<JsonData>();
        var webRequest = UnityWebRequest.Get(url);
        webRequest.SendWebRequest().completed += (a) =>
        {
            if (webRequest.isHttpError || webRequest.isNetworkError)
            {
                tcs.SetException(new Exception("http error"));
            }
            else
            {
                string text = webRequest.downloadHandler.text;
                try
                {
                    var jsonData = JsonMapper.Instance.ToObject(text);
                    tcs.SetResult(jsonData);
                }
                catch (Exception e)
                {
                    // The exception message carries the raw response body instead of the parser's
                    // own exception.
                    tcs.SetException(new Exception("error in parse json: " + text));
                }
            }
            webRequest.Dispose();
        };
        return tcs.Task;
    }

    //get请求拼接url
    public static string MakeGetUrl(string url, Dictionary<string, string> paramDic)
    {
        // Example: "a/b?x=1&y=%20" with {y:"2", z:"3"} gives base "a/b" and existing pairs x=1 and
        // y=" ". Then y is overwritten with 2, and the result holds x=1, y=2 and z=3.
        var urlArray = url.Split('?');
        string baseUrl = urlArray[0];
        string queryString = "";
        if (urlArray.Length > 1)
        {
            queryString = urlArray[1];
        }
        var querys = queryString.Split('&');
        Dictionary<string, string> querysDic = new Dictionary<string, string>();
        foreach (var kvstr in querys)
        {
            // Empty pieces are skipped, so no empty keys are produced. They come from a URL with
            // no query or from stray '&' characters.
            if (string.IsNullOrEmpty(kvstr))
            {
                continue;
            }
            // The limit of 2 keeps any later '=' inside the value. A piece without '=' gets an
            // empty value and is emitted later as "key=".
            var kvArray = kvstr.Split(new[] { '=' }, 2);
            var key = kvArray[0];
            var value = "";
            if (kvArray.Length > 1)
            {
                value = kvArray[1];
                // Existing values are unescaped here and escaped again on output, so they are not
                // encoded twice. Keys are neither unescaped nor escaped.
                value = UnityWebRequest.UnEscapeURL(value);
            }
            querysDic[key] = value;
        }
        foreach (var kvPair in paramDic)
        {
            var key = kvPair.Key;
            var value = kvPair.Value;
            // Caller parameters replace existing query keys of the same name. Their values should
            // be raw, because every value is escaped below.
            querysDic[key] = value;
        }
        var newUrl = baseUrl;
        // '?' goes before the first pair and '&' before every later pair. An empty merged
        // dictionary returns the bare base URL.
        var firstPrefix = true;
        foreach (var kvPair in querysDic)
        {
            var key = kvPair.Key;
            var value = kvPair.Value;
            value = UnityWebRequest.EscapeURL(value);
            if (firstPrefix)
            {
                newUrl += "?";
                firstPrefix = false;
            }
            else
            {
                newUrl += "&";
            }
            newUrl += key + "=" + value;
        }
        return newUrl;
    }

}
