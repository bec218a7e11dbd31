/*
 * Loads one asset asynchronously from Unity's Resources folders as a coroutine task and passes the
 * loaded object to the callback once the request completes.
 */
using System.Collections;
using System;
using UnityEngine;
using System.Collections.Generic;
public class AssetLoadTask : CouroutineTask.CoroutineTask
{
    private string m_Path;
    private Type m_Type;
    private Action<object> m_Complete;
    private bool isSaveAsset = true;
    public AssetLoadTask(string path, Type type, Action<object> complete, bool localRes = true, bool _isSaveAsset = true)
    {
        m_Path = path;
        m_Type = type;
        m_Complete = complete;
        m_LocalRes = localRes;
        isSaveAsset = _isSaveAsset;
    }
    public override void OnCanceled()
    {

    }
    public override void OnFinished()
    {

    }
    public override IEnumerator Run()
    {
        // The request's asset is null when nothing at the path matches the requested type, so the
        // callback can receive null.
        ResourceRequest request = Resources.LoadAsync(m_Path, m_Type);
        yield return request;

        if (m_Complete != null)
            m_Complete(request.asset);
    }


}
