/*
 * Wraps UnityWebRequest operations behind a lazily created singleton MonoBehaviour. Each public
 * method only starts a matching private coroutine on this component, which sends the request,
 * waits for it and hands the outcome to the caller's callback. Get, DownloadFile and Post pass
 * back the raw request, so the caller must check its status. The texture, asset bundle and audio
 * paths resolve to the decoded object, or to null on a network or HTTP error. The PUT upload
 * reports only a success flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class C_UnityWebRequest : MonoBehaviour
{
    #region Instance
    private static C_UnityWebRequest instance;
    public static C_UnityWebRequest Instance
    {
        get
        {
            // Unity's overloaded equality treats a destroyed component as null, so this also
            // builds a new host GameObject if the previous one was destroyed.
            if (instance == null)
            {
                GameObject obj = new GameObject("C_UnityWebRequest");
                instance = obj.AddComponent<C_UnityWebRequest>();
            }
            return instance;
        }
    }
    #endregion
    #region 路径
    /// <summary>
    /// 本地存储路径基础位置
    /// </summary>
    /// <returns></returns>
    public string LocalAssetPath()
    {
        // Adds the file scheme in front of the persistent data folder, so the result can be used
        // as a UnityWebRequest URL for files saved on the device.
        return "file:///" + Application.persistentDataPath;
    }
    #endregion
    #region 功能函数
    /// <summary>
    /// 获取网页全部信息
    /// </summary>
    /// <param name="url"></param>
    public void Get(string url, Action<UnityEngine.Networking.UnityWebRequest> actionResult)
    {
        StartCoroutine(_Get(url, actionResult));
    }
    /// <summary>
    /// 下载文件，带进度显示,以及下载保存位置
    /// </summary>
    /// <param name="url"></param>
    /// <param name="downloadFilePathAndName">下载后文件的保存位置及名称</param>
    /// <param name="actionResult">下载成功后回调</param>
    /// <param name="actionProgress">下载进度回调</param>
    public void DownloadFile(string url, string downloadFilePathAndName, Action<UnityEngine.Networking.UnityWebRequest> actionResult, Action<float> actionProgress)
    {
        StartCoroutine(_DownloadFile(url, downloadFilePathAndName, actionResult, actionProgress));
    }
    /// <summary>
    /// 获取远程图片
    /// </summary>
    /// <param name="url"></param>
    public void GetTexture(string url, Action<Texture2D> actionResult)
    {
        StartCoroutine(_GetTexture(url, actionResult));
    }
    /// <summary>
    /// 下载AssetBundle
    /// </summary>
    /// <param name="url"></param>
    public void GetAssetBundle(string url, Action<AssetBundle> actionResult)
    {
        StartCoroutine(_GetAssetBundle(url, actionResult));
    }
    /// <summary>
    /// 下载AudioClip
    /// </summary>
    /// <param name="url">音频路径</param>
    /// <param name="actionResult"></param>
    public void GetAudioClip(string url, Action<AudioClip> actionResult, AudioType audioType = AudioType.WAV)
    {
        StartCoroutine(_GetAudioClip(url, actionResult, audioType));
    }
    /// <summary>
    /// 表单post传输
    /// </summary>
    /// <param name="serverURL"></param>
    /// <param name="lstformData"></param>
    /// <param name="actionResult"></param>
    public void Post(string serverURL, List<UnityEngine.Networking.IMultipartFormSection> lstformData, Action<UnityEngine.Networking.UnityWebRequest> actionResult)
    {
        StartCoroutine(_Post(serverURL, lstformData, actionResult));
    }
    /// <summary>
    /// 通过PUT方式上传字节数组 -- 这个方法上传的数据，后台可以使用请求流获取全部
    /// </summary>
    /// <param name="url"></param>
    /// <param name="contentBytes"></param>
    /// <param name="actionResult"></param>
    public void UploadByPut(string url, byte[] contentBytes, Action<bool> actionResult)
    {
        StartCoroutine(_UploadByPut(url, contentBytes, actionResult));
    }
    #endregion
    #region 协成方法
    private IEnumerator _Get(string url, Action<UnityEngine.Networking.UnityWebRequest> actionResult)
    {
        using (UnityEngine.Networking.UnityWebRequest uwr = UnityEngine.Networking.UnityWebRequest.Get(url))
        {
            // The using block disposes the request after the callback returns, so the callback
            // must read what it needs from uwr right away and not keep the request for later.
            yield return uwr.SendWebRequest();
            if (actionResult != null)
            {
                actionResult(uwr);
            }
        }
    }
    private IEnumerator _DownloadFile(string url, string downloadFilePathAndName, Action<UnityEngine.Networking.UnityWebRequest> actionResult, Action<float> actionProgress)
    {
        UnityEngine.Networking.UnityWebRequest uwr = new UnityEngine.Networking.UnityWebRequest(url, "GET");
        // The request is built by hand so that a DownloadHandlerFile streams the body straight to
        // disk, and removeFileOnAbort deletes the partial file if the request is aborted.
        UnityEngine.Networking.DownloadHandlerFile fileHandler = new UnityEngine.Networking.DownloadHandlerFile(downloadFilePathAndName);
        fileHandler.removeFileOnAbort = true;
        uwr.downloadHandler = fileHandler;
        // The send is not yielded, so the loop below can report downloadProgress once per frame;
        // it exits as soon as isDone is true, so the last value reported can be below 1.
        uwr.SendWebRequest();
        while (!uwr.isDone)
        {
            if (actionProgress != null)
            {
                actionProgress(uwr.downloadProgress);
            }
            yield return null;
        }
        // The callback also runs on failure, so callers have to check the request's error state
        // themselves.
        if (actionResult != null)
        {
            actionResult(uwr);
        }
    }
    private IEnumerator _GetTexture(string url, Action<Texture2D> actionResult)
    {
        using UnityEngine.Networking.UnityWebRequest uwr = new UnityEngine.Networking.UnityWebRequest(url);
        // Passing true keeps the downloaded texture readable, so its pixels can be accessed from
        // script.
        UnityEngine.Networking.DownloadHandlerTexture downloadTexture = new UnityEngine.Networking.DownloadHandlerTexture(true);
        uwr.downloadHandler = downloadTexture;
        yield return uwr.SendWebRequest();
        Texture2D texture = null;
        // Together the two flags cover transport failures and HTTP error codes; on either one the
        // callback gets null instead of a texture.
        if (!(uwr.isNetworkError || uwr.isHttpError))
        {
            texture = downloadTexture.texture;
        }
        if (actionResult != null)
        {
            actionResult(texture);
        }

    }
    private IEnumerator _GetAssetBundle(string url, Action<AssetBundle> actionResult)
    {
        using UnityEngine.Networking.UnityWebRequest www = new UnityEngine.Networking.UnityWebRequest(url);
        UnityEngine.Networking.DownloadHandlerAssetBundle handler = new UnityEngine.Networking.DownloadHandlerAssetBundle(www.url, 0);
        www.downloadHandler = handler;
        yield return www.SendWebRequest();
        AssetBundle ass = null;
        if (!(www.isNetworkError || www.isHttpError))
        {
            ass = handler.assetBundle;
        }
        if (actionResult != null)
        {
            actionResult(ass);
        }
    }
    private IEnumerator _GetAudioClip(string url, Action<AudioClip> actionResult, AudioType audioType = AudioType.WAV)
    {
        using (UnityEngine.Networking.UnityWebRequest uwr = UnityEngine.Networking.UnityWebRequestMultimedia.GetAudioClip(url, audioType))
        {
            yield return uwr.SendWebRequest();
            if (!(uwr.isNetworkError || uwr.isHttpError))
            {
                if (actionResult != null)
                {
                    actionResult(UnityEngine.Networking.DownloadHandlerAudioClip.GetContent(uwr));
                }
            }
            else if (actionResult != null)
            {
                actionResult(null);
            }

        }
    }
    private IEnumerator _Post(string serverURL, List<UnityEngine.Networking.IMultipartFormSection> lstformData, Action<UnityEngine.Networking.UnityWebRequest> actionResult)
    {
        // UnityWebRequest.Post builds a multipart form body from the sections itself, and the
        // callback receives the request whatever its status.
        UnityEngine.Networking.UnityWebRequest uwr = UnityEngine.Networking.UnityWebRequest.Post(serverURL, lstformData);
        yield return uwr.SendWebRequest();
        if (actionResult != null)
        {
            actionResult(uwr);
        }
    }
    /// <summary>
    /// contentType defaults to raw binary and UploadByPut never passes another value, so every PUT
    /// from this class is sent as application/octet-stream.
    /// </summary>
    private IEnumerator _UploadByPut(string url,byte[] contentBytes,Action<bool> actionResult, string contentType = "application/octet-stream")
    {
        using UnityEngine.Networking.UnityWebRequest uwr = new UnityEngine.Networking.UnityWebRequest(url, "PUT");
        UnityEngine.Networking.UploadHandler uploadHandler = new UnityEngine.Networking.UploadHandlerRaw(contentBytes);
        uploadHandler.contentType = contentType;//上传类型，视为二进制，比如：protobuf，必须设置，否则后台报错，无法识别，注意大小写
        uwr.uploadHandler = uploadHandler;

        yield return uwr.SendWebRequest();
        // Success means only that no network or HTTP error occurred; the response body is never
        // read.
        bool success = true;
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            success = false;
        }
        if (actionResult != null)
        {
            actionResult(success);
        }
    }
    #endregion
}
