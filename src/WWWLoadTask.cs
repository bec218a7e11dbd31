/*
 * Runs a single HTTP GET as a coroutine task and hands the finished request to the callback
 * whatever its result, so callers must check for errors themselves.
 */
using System.Collections;
using UnityEngine;
using System;
using UnityEngine.Networking;
public class WWWLoadTask : CouroutineTask.CoroutineTask
{
    private string m_Path;
    private Action<UnityWebRequest> m_Complete;
    public WWWLoadTask(string path, Action<UnityWebRequest> complete)
    {
        this.m_Path = path;
        this.m_Complete = complete;
    }
    public override void OnCanceled()
    {
    }

    public override void OnFinished()
    {
    }

    public override IEnumerator Run()
    {
        UnityWebRequest www = UnityWebRequest.Get(m_Path);
        yield return www.SendWebRequest();

        if (m_Complete != null)
            m_Complete(www);
    }
}
