/*
 * Downloads an image from m_Path as a texture inside a coroutine task and gives the caller a
 * Sprite built from it, through the callback passed to the constructor.
 */
using CouroutineTask;
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// 从网络地址下载SpriteTexture2D到本地
/// 下载完成后，传入Action(给new的Task传入)
/// </summary>
public class NetImgLoaderTask : CouroutineTask.CoroutineTask
{
    private string m_Path;
    private Action<object> m_Complete;

    public NetImgLoaderTask(string path, Action<object> complete)
    {
        m_Path = path;
        m_Complete = complete;
    }
    public override void OnCanceled()
    {
        
    }

    public override void OnFinished()
    {
        
    }

    public override IEnumerator Run()
    {
        using UnityWebRequest uwr = new UnityWebRequest(m_Path);
        DownloadHandlerTexture downloadTexture = new DownloadHandlerTexture(true);
        uwr.downloadHandler = downloadTexture;
        yield return uwr.SendWebRequest();
        Texture2D m_Texture = null;
        // The callback runs only on success. On a network or HTTP error the error is logged and
        // the callback is never invoked, so callers get no notice of the failure.
        if (!uwr.isNetworkError && !uwr.isHttpError)
        {
            m_Texture = downloadTexture.texture;

            //Sprite头像的时候！
            if (m_Complete != null)
            {
                // The sprite covers the whole texture with its pivot at the centre, and the
                // callback receives it as object and must cast it back to Sprite.
                m_Complete(Sprite.Create(m_Texture, new Rect(0, 0, m_Texture.width, m_Texture.height), new Vector2(.5f, .5f)));
                yield break;
            }
        }else
        {
            Debug.Log(uwr.error);
        }
    }
}
