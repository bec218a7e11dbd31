/*
 * Caches the download task per url, so concurrent and later callers share one request. A faulted
 * task is replaced by a fresh download on the next call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

// 网络图片，按 url 缓存
public class RemoteRes : StuffObject<RemoteRes>
{
    private Dictionary<string, Task<Texture2D>> cache = new Dictionary<string, Task<Texture2D>>();

    public Task<Texture2D> LoadAsTexture2DAsync(string url)
    {
        Task<Texture2D> task;
        if (!cache.TryGetValue(url, out task) || task.IsFaulted)
        {
            task = HttpUtil.RequestTextureAsync(url);
            cache[url] = task;
        }
        return task;
    }
}
